namespace Ralvorix.Service.Utilities.Logging
{
    /// <summary>
    /// Log sections; each reads its level from the appSetting of the same name.
    /// </summary>
    public enum LogSection
    {
        LogCacheUpdate,
        LogLinux,
        LogLinuxDisks,
        LogLinuxNetwork,
        LogLinuxSoftware,
        LogLinuxSystemInfo,
        LogHyperVLogScanning,
        LogWindowsClusterLogScanning
    }
}
