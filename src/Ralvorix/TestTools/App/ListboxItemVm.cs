/*
 * Pairs a scan method with the path of the image the method list shows for it.
 */
using Ralvorix.TestTools.App.Scanning;

namespace Ralvorix.TestTools.App
{
    public class ListboxItemVm
    {
        public ScanMethod Value { get; set; }

        public string Image { get; set; }
    }
}
