/*
 * Holds one filter string and its filter type, tied to a scanning target by ScanningTargetId, and
 * can produce a copy of itself.
 */
namespace Ralvorix.Service.Domain.ChromeOs
{
    using System;
    using System.Runtime.InteropServices;
    using Enums;

    [ComVisible(false)]
    public class ChromeOsScanningFilter
    {
        public int Id { get; set; }
        public int ScanningTargetId { get; set; }
        public string Filter { get; set; }
        public ChromeOsFilterType Type { get; set; }

        /// <summary>
        ///     Clones this instance.
        /// </summary>
        /// <returns>A clone of this instance</returns>
        public ChromeOsScanningFilter Clone()
        {
            // Every property is copied, Id included; strings are immutable, so sharing the Filter
            // reference cannot let one copy change the other.
            var result = new ChromeOsScanningFilter
            {
                Id = Id,
                ScanningTargetId = ScanningTargetId,
                Filter = Filter,
                Type = Type
            };
            return result;
        }
    }
}
