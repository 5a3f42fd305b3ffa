using System.Collections.Generic;
using GARTATRO.Models.Office365;

namespace GARTATRO.Controllers.Office365
{
    /// <summary>The Office 365 scanning targets of the scanning servers.</summary>
    public static class Office365ScanningTargetController
    {
        public static List<Office365ScanningTarget> GetAllScanningTargets(string servername)
        {
            return Utils.DataTableToList<Office365ScanningTarget>(DB.ExecuteDataset(
                "SELECT * FROM tsysO365ScanningTarget WHERE Servername = @servername",
                DB.NewDBParameter("@servername", servername)));
        }
    }
}
