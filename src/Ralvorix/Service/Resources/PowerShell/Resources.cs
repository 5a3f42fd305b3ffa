namespace Ralvorix.Service.Resources.PowerShell
{
    /// <summary>
    /// Scripts that read event logs since a start time; the caller puts the time, as
    /// MM/dd/yyyy HH:mm:ss, in place of the #...StartTime placeholder. Each event comes back with
    /// TimeCreated, EventId, EntryType and Message.
    /// </summary>
    public static class Resources
    {
        public const string GetClusterEventLogsBasedOnClusterTime =
            @"Get-WinEvent -FilterHashtable @{ LogName='Microsoft-Windows-FailoverClustering/Operational'; StartTime=[datetime]'#ClusterLogStartTime' } |
            Select-Object TimeCreated, @{Name='EventId';Expression={$_.Id}}, @{Name='EntryType';Expression={$_.LevelDisplayName}}, Message";

        public const string GetHyperVEventLogs =
            @"Get-WinEvent -FilterHashtable @{ LogName='Microsoft-Windows-Hyper-V-VMMS-Admin'; StartTime=[datetime]'#HyperVLogStartTime' } |
            Select-Object TimeCreated, @{Name='EventId';Expression={$_.Id}}, @{Name='EntryType';Expression={$_.LevelDisplayName}}, Message";
    }
}
