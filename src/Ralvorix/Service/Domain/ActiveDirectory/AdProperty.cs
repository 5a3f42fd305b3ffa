/*
 * One property value stored as text, tagged with a numeric TypeId and tied to its owner through
 * AdObjectId.
 */
using System.Runtime.InteropServices;
namespace Ralvorix.Service.Domain.ActiveDirectory
{
    /// <summary>
    /// Active directory object's property
    /// </summary>
    [ComVisible(false)]
    public class AdProperty
    {
        public int Id { get; set; }
        public int TypeId { get; set; }
        public int AdObjectId { get; set; }
        public string Value { get; set; }
    }
}
