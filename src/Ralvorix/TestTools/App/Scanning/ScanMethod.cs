/*
 * Enum of seven scan targets, numbered 0 (VCenter) to 6 (Exchange).
 */
namespace Ralvorix.TestTools.App.Scanning
{
    public enum ScanMethod
    {
        VCenter,
        Citrix,
        Office365,
        Azure,
        Aws,
        Intune,
        Exchange
    }
}
