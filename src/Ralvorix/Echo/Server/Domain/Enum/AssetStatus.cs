namespace Ralvorix.Echo.Server.Domain.Enum
{
    /// <summary>
    /// The AssetStatus enum is the possible statuses for an asset
    /// </summary>
    public enum AssetStatus
    {
        /// <summary>
        /// The asset is disabled
        /// </summary>
        Disabled,

        /// <summary>
        /// The asset is enabled 
        /// </summary>
        Enabled,

        /// <summary>
        /// The asset has been deleted
        /// </summary>
        Deleted
    }
}
