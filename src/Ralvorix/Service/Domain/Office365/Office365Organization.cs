/*
 * Empty class, hidden from COM, with no members or behavior.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Office365
{
    [ComVisible(false)]
    public class Office365Organization
    {
    }
}
