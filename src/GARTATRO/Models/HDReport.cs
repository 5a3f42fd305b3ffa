namespace GARTATRO.Models
{
    /// <summary>A report shown on the help desk's main page (htblreports).</summary>
    public class HDReport
    {
        public int ReportID { get; set; }
        public string Title { get; set; }
        public string Query { get; set; }
    }
}
