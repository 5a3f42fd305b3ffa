/*
 * Records one recent user of a device, linked by ChromeOsId, as an email address and a type
 * string.
 */
namespace Ralvorix.Service.Domain.ChromeOs
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class ChromeOsRecentUser : IEntity
    {
        public int Id { get; set; }
        public int ChromeOsId { get; set; }
        public string Email { get; set; }
        public string Type { get; set; }
        public DateTime LastChanged { get; set; }
    }
}
