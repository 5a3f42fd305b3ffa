/*
 * Stores one dated activity entry for a device, linked by ChromeOsId, where ActiveTime and Date
 * may each be null.
 */
namespace Ralvorix.Service.Domain.ChromeOs
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class ChromeOsActiveTimeRange : IEntity
    {
        public int Id { get; set; }
        public int ChromeOsId { get; set; }
        public int? ActiveTime { get; set; }
        public DateTime? Date { get; set; }
        public DateTime LastChanged { get; set; }
    }
}
