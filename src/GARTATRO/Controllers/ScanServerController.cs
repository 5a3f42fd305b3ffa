/*
 * Looks up one scanning server by name through the ScanServerRepository given at construction,
 * adding nothing of its own.
 */
using GARTATRO.DAL;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The scanning servers.</summary>
    public class ScanServerController
    {
        private readonly ScanServerRepository _scanServerRepository;

        public ScanServerController(ScanServerRepository scanServerRepository)
        {
            _scanServerRepository = scanServerRepository;
        }

        public ScanServer GetScanServer(string servername)
        {
            return _scanServerRepository.GetScanServer(servername);
        }
    }
}
