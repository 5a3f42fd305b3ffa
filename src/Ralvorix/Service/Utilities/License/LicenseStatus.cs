/*
 * License key status; InvalidKey is 0, so the default value is invalid.
 */
namespace Ralvorix.Service.Utilities.License
{
    public enum LicenseStatus
    {
        InvalidKey = 0,
        ValidKey = 1,
        ExpiredKey = 2,
        Blacklisted = 3,
        Unauthorised = 4
    }
}
