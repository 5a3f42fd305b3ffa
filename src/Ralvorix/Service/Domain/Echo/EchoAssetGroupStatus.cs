namespace Ralvorix.Service.Domain.Echo
{
    /// <summary>
    /// Status of an agent group (as the agent server's AssetGroupStatus).
    /// </summary>
    public enum EchoAssetGroupStatus
    {
        Disabled,
        Enabled,
        Deleted
    }
}
