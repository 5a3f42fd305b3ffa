namespace Ralvorix.Echo.Server.Domain.Enum
{
    /// <summary>
    /// Positional values; adding a parameter anywhere but the end shifts the ones after it.
    /// </summary>
    public enum RequestParam
    {
        /// <summary>
        /// The "action" request parameter.
        /// </summary>
        Action,

        /// <summary>
        /// The "agentKey" request parameter.
        /// </summary>
        AgentKey,

        /// <summary>
        /// The "assetId" request parameter.
        /// </summary>
        AssetId,

        /// <summary>
        /// The "client version" request parameter.
        /// </summary>
        ClientVersion,

        /// <summary>
        /// The "status" request parameter.
        /// </summary>
        Status,

        /// <summary>
        /// The "operating system family" request parameter.
        /// </summary>
        OperatingSystem,
    }
}
