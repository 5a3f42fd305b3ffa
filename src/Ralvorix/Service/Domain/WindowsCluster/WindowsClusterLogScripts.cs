/*
 * Holds a PowerShell script as a string constant. The script reads events with chosen IDs created
 * since a start time, from both the Hyper-V VMMS admin log and the failover clustering operational
 * log. It merges, filters and sorts them newest first, using the same four ID lists as
 * HyperVLogScripts.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.WindowsCluster
{
    [ComVisible(false)]
    public static class WindowsClusterLogScripts
    {
        /// <summary>
        /// Each query passes both log names, so its 1000-event cap covers the two logs together,
        /// and the four queries give at most 4000 events. The start time is parsed from the quoted
        /// text with the format yyyyMMdd_HHmmss, so that text must match the format or ParseExact
        /// throws. With 2&gt;&amp;1, errors such as finding no matching events become pipeline
        /// records whose TimeCreated is null. Where-Object removes them before the sort.
        /// </summary>
        public const string GetWindowsClusterHyperVLogScript =
            @"$IDS1 = 1069,1137,1155,1159,1205,1254,1641,2041,10690,10691,10692,10693,10694,10695,10696,10697,10698,10699;
            $IDS2 = 11370,11371,11372,11373,11374,11375,11376,11377,11378,11379,11550,11551,11552,11553,11554,11555,11556,11557,11558,11559;
            $IDS3 = 12050,12051,12052,12053,12054,12055,12056,12057,12058,12059,12540,12541,12542,12543,12544,12545,12546,12547,12548,12549;
            $IDS4 = 13002,14094,14100,18304,20410,20411,20412,20413,20414,20415,20416,20417,20418,20419,22052;
            $StartTime=[datetime]::ParseExact('LastWindowsClusterLogScanDate','yyyyMMdd_HHmmss',$null);
            $Logs1 = ( Get-WinEvent -MaxEvents 1000 -FilterHashTable @{ 
            LogName='Microsoft-Windows-Hyper-V-VMMS-Admin','Microsoft-Windows-FailoverClustering/Operational'
            StartTime=$StartTime
            ID=$IDS1} 2>&1 | Select-Object TimeCreated,Id,LevelDisplayName,Message);
            $Logs2 = ( Get-WinEvent -MaxEvents 1000 -FilterHashTable @{ 
            LogName='Microsoft-Windows-Hyper-V-VMMS-Admin','Microsoft-Windows-FailoverClustering/Operational'
            StartTime=$StartTime
            ID=$IDS2} 2>&1 | Select-Object TimeCreated,Id,LevelDisplayName,Message);
            $Logs3 = ( Get-WinEvent -MaxEvents 1000 -FilterHashTable @{ 
            LogName='Microsoft-Windows-Hyper-V-VMMS-Admin','Microsoft-Windows-FailoverClustering/Operational'
            StartTime=$StartTime
            ID=$IDS3} 2>&1 | Select-Object TimeCreated,Id,LevelDisplayName,Message);
            $Logs4 = ( Get-WinEvent -MaxEvents 1000 -FilterHashTable @{ 
            LogName='Microsoft-Windows-Hyper-V-VMMS-Admin','Microsoft-Windows-FailoverClustering/Operational'
            StartTime=$StartTime
            ID=$IDS4} 2>&1 | Select-Object TimeCreated,Id,LevelDisplayName,Message);
            $Logs = echo $Logs1 $Logs2 $Logs3 $Logs4 | Where-Object {$_.TimeCreated -ne $NULL } | Sort-Object -Property TimeCreated -Descending
            echo $Logs;";
    }
}
