using System.Collections.Generic;
using GARTATRO.Models;

namespace GARTATRO.IDAL
{
    /// <summary>The saved reports; SQL Server and Compact find the reports that list assets differently.</summary>
    public interface IReportRepository
    {
        List<Report> GetReportsWithAssets();
        Report GetReport(string reportQuery);
    }
}
