namespace Ralvorix.Echo.Server.Domain.Enum
{
    /// <summary>
    /// Possible relay access.
    /// </summary>
    public enum RelayAccessibilty
    {
        /// <summary>
        /// The relay is denied from using Echo.
        /// </summary>
        Denied,

        /// <summary>
        /// The relay is allowed to use Echo.
        /// </summary>
        Allowed,

        /// <summary>
        /// The relay is allowed to use Echo, but an action is required (payment) to override the license check.
        /// </summary>
        OverrideRequired
    }
}
