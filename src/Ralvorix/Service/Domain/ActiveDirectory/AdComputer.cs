/*
 * Plain data record for a computer, linked to its owning directory object by AdObjectId and to an
 * asset by AssetId.
 */
using System.Runtime.InteropServices;
namespace Ralvorix.Service.Domain.ActiveDirectory
{
    [ComVisible(false)]
    public class AdComputer
    {
        public int Id { get; set; }
        public int AdObjectId { get; set; }
        public int AssetId { get; set; }
        public string Ou { get; set; }
        public bool IsEnabled { get; set; }
    }
}
