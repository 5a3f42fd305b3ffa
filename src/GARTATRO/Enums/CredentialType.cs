namespace GARTATRO.Enums
{
    /// <summary>The kind of a stored credential (tsysCredentials.CredType); the scanning library's numbers.</summary>
    public enum CredentialType
    {
        Windows = 1,
        SNMPv1 = 2,
        SNMPv23 = 5,
        /// <summary>The first-run wizard's names: SNMP v1/v2 is SNMPv1's global credential, SNMPv3 the v2/v3 one.</summary>
        SNMP = 2,
        SSH = 3,
        VMware = 4,
        SNMPv3 = 5,
        VCenter = 7,
        Citrix = 8,
        /// <summary>Offered by the wizard's licence notes only; no credential of it is stored.</summary>
        Shodan = 9,
        AWS = 10,
        Azure = 11,
        Office365 = 12,
        Intune = 13
    }
}
