using System.Collections.Generic;
using System.Linq;
using GARTATRO.IDAL;
using GARTATRO.Models;

namespace GARTATRO.DAL
{
    /// <summary>The saved reports on SQL Server: a report lists assets when its view has an AssetID column.</summary>
    public class ReportRepository : IReportRepository
    {
        public virtual List<Report> GetReportsWithAssets()
        {
            return Utils.DataTableToList<Report>(DB.ExecuteDataset(@"SELECT r.Reporttitle AS ReportTitle, r.Reportquery FROM tsysreports r
                JOIN sysobjects v ON v.name COLLATE DATABASE_DEFAULT = r.Reportquery COLLATE DATABASE_DEFAULT
                JOIN syscolumns c ON c.id = v.id
                WHERE c.name LIKE '%AssetID%' AND v.type='v'
                ORDER BY r.Reporttitle"));
        }

        /// <summary>Null when no report has this query name.</summary>
        public Report GetReport(string reportQuery)
        {
            return Utils.DataTableToList<Report>(DB.ExecuteDataset("SELECT Reporttitle AS ReportTitle, Reportquery FROM tsysreports WHERE Reportquery = @reportquery",
                DB.NewDBParameter("@reportquery", reportQuery ?? ""))).FirstOrDefault();
        }
    }
}
