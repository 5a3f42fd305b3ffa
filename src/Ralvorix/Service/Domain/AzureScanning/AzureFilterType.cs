/*
 * None is 0 and so the default; Subscription is 1, ResourceGroupName 2.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AzureScanning
{
    [ComVisible(false)]
    public enum AzureFilterType
    {
        None = 0,
        Subscription = 1,
        ResourceGroupName = 2
    }
}
