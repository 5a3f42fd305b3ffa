/*
 * Holds one scan server's settings as flat properties: switches, thread counts, retention periods
 * in days, report and alert flags, proxy and mail options and scan timing. It has no logic, so
 * nothing here enforces ranges or defaults beyond those of the property types.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class AsServer
    {
        public string Servername { get; set; }

        public bool ActiveScanning { get; set; }

        public int Listenport { get; set; }

        public int ConcurrentThreads { get; set; }

        public int IpScanThreads { get; set; }

        public bool RmadComp { get; set; }

        public bool NaadComp { get; set; }

        public bool RmadUser { get; set; }

        public bool Makeactive { get; set; }

        /// <summary>
        /// Several switches are followed by an int with the same stem and a Days suffix, such as
        /// DelHist with DelHistDays and DelComp with DelCompDays. This class does not link the two
        /// values in any way.
        /// </summary>
        public bool DelHist { get; set; }

        public int DelHistDays { get; set; }

        public bool DelComp { get; set; }

        public int DelCompDays { get; set; }

        public bool NaComp { get; set; }

        public int NaCompDays { get; set; }

        public int DelEventDays { get; set; }

        public int DelSysLogDays { get; set; }

        public bool RefRadComp { get; set; }

        public bool RefRadUsers { get; set; }

        public bool SendAlertreports { get; set; }

        public bool SendEventAlerts { get; set; }

        public bool Mailnow { get; set; }

        public bool IpScannow { get; set; }

        /// <summary>
        /// Day1rep to Day7rep pair by number with Day1timerep to Day7timerep further down.
        /// </summary>
        public bool Day1rep { get; set; }

        public bool Day2rep { get; set; }

        public bool Day3rep { get; set; }

        public bool Day4rep { get; set; }

        public bool Day5rep { get; set; }

        public bool Day6rep { get; set; }

        public bool Day7rep { get; set; }

        /// <summary>
        /// The DayN times are non-nullable, so an unset time reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime Day1timerep { get; set; }

        public DateTime Day2timerep { get; set; }

        public DateTime Day3timerep { get; set; }

        public DateTime Day4timerep { get; set; }

        public DateTime Day5timerep { get; set; }

        public DateTime Day6timerep { get; set; }

        public DateTime Day7timerep { get; set; }

        public bool RmdiUser { get; set; }

        public bool RmdiComp { get; set; }

        public bool NadiComp { get; set; }

        public bool EvInfo { get; set; }

        public bool EvSuccess { get; set; }

        public bool EvUptime { get; set; }

        public int DelUptimeDays { get; set; }

        public bool EvWarning { get; set; }

        public bool EvFailure { get; set; }

        public int DelLogonInfo { get; set; }

        public bool IsDomain { get; set; }

        public string DNSName { get; set; }

        public bool SmtpUseSsl { get; set; }

        public bool EnableProxy { get; set; }

        public bool EnableProxyAuth { get; set; }

        public bool EnableWarrantyScanning { get; set; }

        public string CurrentUser { get; set; }

        public bool RenamedComputerDetection { get; set; }

        /// <summary>
        /// This is also non-nullable: before any value is assigned it is DateTime.MinValue, which
        /// sorts earlier than every real scan time.
        /// </summary>
        public DateTime LastActiveScan { get; set; }

        public int DelDeploymentLogDays { get; set; }

        public int ScanHistoryDays { get; set; }

        /// <summary>
        /// The three active-scanning timing ints carry no units or bounds in this class, so their
        /// meaning comes only from the code that reads them.
        /// </summary>
        public int ActiveScanningMaxRescanTime { get; set; }

        public int ActiveScanningMinRescanTime { get; set; }

        public int ActiveScanningInterval { get; set; }

        public bool ClearQueue { get; set; }

        public bool Mailserver { get; set; }

        public int Delconfigurationlogdays { get; set; }

        public int Delloginlogdays { get; set; }

        public int ProxyTimeout { get; set; }

        public bool DoFallbackScanning { get; set; }

        public bool IsPerformanceCounterTargetCreated { get; set; }
        public int DelWindowsClusterLogsDays { get; set; }
        public int DelHyperVLogsDays { get; set; }
    }
}
