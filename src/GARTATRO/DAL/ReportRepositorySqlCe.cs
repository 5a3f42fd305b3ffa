using System.Collections.Generic;
using GARTATRO.Models;

namespace GARTATRO.DAL
{
    /// <summary>The saved reports on SQL Server Compact: a report lists assets when its stored query (tsysDBobjects) names AssetID.</summary>
    public class ReportRepositorySqlCe : ReportRepository
    {
        public override List<Report> GetReportsWithAssets()
        {
            return Utils.DataTableToList<Report>(DB.ExecuteDataset(@"SELECT r.Reporttitle AS ReportTitle, r.Reportquery FROM tsysreports AS r
                INNER JOIN tsysDBobjects AS o ON r.Reportquery = o.DBobjName
                WHERE o.Query LIKE '%AssetID%'
                ORDER BY r.Reporttitle"));
        }
    }
}
