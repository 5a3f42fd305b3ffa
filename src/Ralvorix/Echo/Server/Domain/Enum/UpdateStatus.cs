namespace Ralvorix.Echo.Server.Domain.Enum
{
    /// <summary>
    /// Undefined is zero and is the default value before any status is set.
    /// </summary>
    public enum UpdateStatus
    {
        /// <summary>
        /// The status is undefined
        /// </summary>
        Undefined,

        /// <summary>
        /// No update is running
        /// </summary>
        Running,

        /// <summary>
        /// Update in progress
        /// </summary>
        Updating,

        /// <summary>
        /// Removing in progress in case of an uninstall
        /// </summary>
        Removing
    }
}
