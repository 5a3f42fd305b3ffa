/*
 * Empty class, hidden from COM, with no members or behavior.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AzureScanning
{
    [ComVisible(false)]
    public class ResourceGroup
    {
    }
}
