/*
 * Record for a directory account keyed by SamAccountName and Domain; the constructor starts
 * AdComputers as an empty list, so adding to it needs no null check.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace Ralvorix.Service.Domain.ActiveDirectory
{
    [ComVisible(false)]
    public class AdObject
    {
        public AdObject()
        {
            this.AdComputers = new List<AdComputer>();
        }
        public int Id { get; set; }
        public string SamAccountName { get; set; }
        public string Domain { get; set; }
        public List<AdComputer> AdComputers { get; set; }
    }
}
