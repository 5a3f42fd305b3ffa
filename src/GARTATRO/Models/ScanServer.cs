namespace GARTATRO.Models
{
    /// <summary>A scanning server (tsysASServers).</summary>
    public class ScanServer
    {
        public string Servername { get; set; }
    }
}
