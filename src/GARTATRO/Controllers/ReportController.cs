/*
 * Hands report lookups to the IReportRepository given at construction, without caching or checks
 * of its own.
 */
using System.Collections.Generic;
using GARTATRO.IDAL;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The saved reports.</summary>
    public class ReportController
    {
        private readonly IReportRepository _reportRepository;

        public ReportController(IReportRepository reportRepository)
        {
            _reportRepository = reportRepository;
        }

        /// <summary>The reports whose rows are assets, by title.</summary>
        public List<Report> GetReportsWithAssets()
        {
            return _reportRepository.GetReportsWithAssets();
        }

        /// <summary>
        /// The report is looked up by its query text, not by an id; what a miss returns is up to
        /// the repository.
        /// </summary>
        public Report GetReport(string reportQuery)
        {
            return _reportRepository.GetReport(reportQuery);
        }
    }
}
