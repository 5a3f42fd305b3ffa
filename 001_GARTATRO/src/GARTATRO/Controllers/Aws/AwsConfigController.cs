using System.Collections.Generic;
using GARTATRO.Models.AWS;

namespace GARTATRO.Controllers.Aws
{
    /// <summary>The AWS regions and the regions each scanning server scans.</summary>
    public static class AwsConfigController
    {
        /// <summary>The regions a scanning server does not scan yet.</summary>
        public static List<AwsRegion> GetAllRegions(string servername)
        {
            return Utils.DataTableToList<AwsRegion>(DB.ExecuteDataset(
                @"SELECT RegionId, Name FROM tsysAWSRegion WHERE RegionId NOT IN
                  (SELECT RegionId FROM tsysAWSScanningRegion WHERE Servername = @servername) ORDER BY Name",
                DB.NewDBParameter("@servername", servername)));
        }

        public static List<AwsScanningRegion> GetAllScanningRegions(string servername)
        {
            return Utils.DataTableToList<AwsScanningRegion>(DB.ExecuteDataset(
                "SELECT * FROM tsysAWSScanningRegion WHERE Servername = @servername",
                DB.NewDBParameter("@servername", servername)));
        }
    }
}
