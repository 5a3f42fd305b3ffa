/*
 * Credential kinds. The values 1 to 4 match CredentialFamily, and no member has 9, so they run 1
 * to 8, then 10 to 16.
 */
namespace Ralvorix.Service.Utilities.Credentials
{
    public enum CredentialType
    {
        Windows = 1,
        Snmp = 2,
        SSH = 3,
        Vmware = 4,
        SnmpV3 = 5,
        SSHKey = 6,
        VCenter = 7,
        Citrix = 8,
        Aws = 10,
        Azure = 11,
        Office365 = 12,
        Intune = 13,
        ChromeOs = 14,
        AirWatch = 15,
        Sccm = 16
    }
}
