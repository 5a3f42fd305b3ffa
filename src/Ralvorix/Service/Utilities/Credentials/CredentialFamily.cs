/*
 * Broad credential groups; the values 1 to 4 equal the CredentialType values of the same name.
 */
namespace Ralvorix.Service.Utilities.Credentials
{
    public enum CredentialFamily
    {
        Windows = 1,
        Snmp = 2,
        SSH = 3,
        Vmware = 4
    }
}
