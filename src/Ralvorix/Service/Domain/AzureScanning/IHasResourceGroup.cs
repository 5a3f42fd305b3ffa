/*
 * Marks an object that carries a settable integer resource group id.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AzureScanning
{
    [ComVisible(false)]
    public interface IHasResourceGroup
    {
        int ResourceGroupId { get; set; }
    }
}
