/*
 * Supplies license information; a trial status may optionally be passed in.
 */
namespace Ralvorix.Service.Utilities.License.LicenseFactories
{
    public interface ILicenseInformationSource
    {
        LicenseInformation GetLicenseInformation(LicenseStatus? trialStatus = null);
    }
}
