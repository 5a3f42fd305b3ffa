namespace GARTATRO.Enums
{
    /// <summary>The kinds of scanning target a credential is mapped to; the same numbers as their ScanningTargetType.</summary>
    public enum CredentialMappingType
    {
        IPRange = 3,
        Aws = 12,
        Office365 = 13,
        Azure = 14,
        Intune = 15
    }
}
