namespace Ralvorix.Echo.Server.Domain.Enum
{
    /// <summary>
    /// The WindowsOsType enum is the types of windows that the agent is currently supporting 
    /// </summary>
    public enum WindowsOsType
    {
        /// <summary>
        /// Other covers Windows editions that are neither client nor server.
        /// </summary>
        Client,
        Server,
        Other
    }
}
