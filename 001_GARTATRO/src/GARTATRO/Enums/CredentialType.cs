namespace GARTATRO.Enums
{
    /// <summary>The kind of a stored credential (tsysCredentials.CredType); the scanning library's numbers.</summary>
    public enum CredentialType
    {
        Windows = 1,
        SNMPv1 = 2,
        SNMPv23 = 5,
        AWS = 10,
        Azure = 11,
        Office365 = 12,
        Intune = 13
    }
}
