using GARTATRO.Models;

namespace GARTATRO.DAL
{
    /// <summary>The scanning servers (tsysASServers).</summary>
    public class ScanServerRepository
    {
        /// <summary>The server of that name, or null.</summary>
        public ScanServer GetScanServer(string servername)
        {
            var servers = Utils.DataTableToList<ScanServer>(DB.ExecuteDataset(
                "SELECT Servername FROM tsysASServers WHERE Servername = @servername", DB.NewDBParameter("@servername", servername)));
            return servers.Count > 0 ? servers[0] : null;
        }
    }
}
