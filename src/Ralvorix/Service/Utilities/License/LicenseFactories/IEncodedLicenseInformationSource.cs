/*
 * Supplies license information in encoded form.
 */
namespace Ralvorix.Service.Utilities.License.LicenseFactories
{
    public interface IEncodedLicenseInformationSource
    {
        EncodedLicenseInformation GetInformation();
    }
}
