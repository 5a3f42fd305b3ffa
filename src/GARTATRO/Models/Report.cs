namespace GARTATRO.Models
{
    /// <summary>A saved report (tsysreports: Reportquery, Reporttitle).</summary>
    public class Report
    {
        public string Reportquery { get; set; }
        public string ReportTitle { get; set; }
    }
}
