namespace GARTATRO
{
    /// <summary>The web's licence editions: the library's LicenseType, its Unlicensed (0) being the AuditScript edition (no licence).</summary>
    public enum LicenseEdition
    {
        AuditScript = 0,
        Trial = 1,
        Standard = 2,
        Professional = 3,
        Premium = 4,
        Consultant = 5,
        Enterprise = 6,
        NetworkSupport = 7,
        Ultimate = 8,
        Corporate = 9,
        AssetsLimited = 10
    }
}
