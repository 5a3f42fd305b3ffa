/*
 * Plain record pairing a username and its domain with an owning object through AdObjectId.
 */
using System.Runtime.InteropServices;
namespace Ralvorix.Service.Domain.ActiveDirectory
{
    [ComVisible(false)]
    public class AdUser
    {
        public int Id { get; set; }
        public int AdObjectId { get; set; }
        public string Username { get; set; }
        public string Userdomain { get; set; }
    }
}
