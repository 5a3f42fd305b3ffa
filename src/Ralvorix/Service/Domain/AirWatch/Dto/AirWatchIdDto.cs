/*
 * Wraps a single integer id, nested as Id in the other records.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    [ComVisible(false)]
    public class AirWatchIdDto
    {
        public int Value { get; set; }
    }
}
