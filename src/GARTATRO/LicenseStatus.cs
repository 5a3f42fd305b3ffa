namespace GARTATRO
{
    /// <summary>The web's licence key states; the numbers are the library's (Ralvorix.Service.Utilities.License.LicenseStatus), its Blacklisted being Banned here.</summary>
    public enum LicenseStatus
    {
        InvalidKey = 0,
        ValidKey = 1,
        ExpiredKey = 2,
        Banned = 3,
        Unauthorised = 4
    }
}
