using System.Collections.Generic;
using Ralvorix.Echo.Client.BL.Scanning.Model;

namespace Ralvorix.Echo.Client.BL.Scanning
{
    public partial class WindowsInventoryComputer
    {
        /// <summary>
        /// The ANTIVIRUS section: the antivirus products the Security Center knows.
        /// </summary>
        private List<ScanCollection> GetAvData()
        {
            return GetAntivirusProducts();
        }
    }
}
