/*
 * Default is 0 and Custom is 1; both are hidden from COM.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AzureScanning
{
    [ComVisible(false)]
    public enum SecurityRuleType
    {
        Default = 0,
        Custom = 1,
    }
}
