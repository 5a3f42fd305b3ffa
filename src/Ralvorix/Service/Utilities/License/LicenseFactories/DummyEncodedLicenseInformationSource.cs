/*
 * Returns the same EncodedLicenseInformation passed to its constructor on every call, with no
 * decoding or lookup. The method is an explicit interface member, so it can be called only through
 * IEncodedLicenseInformationSource.
 */
namespace Ralvorix.Service.Utilities.License.LicenseFactories
{
    public class DummyEncodedLicenseInformationSource : IEncodedLicenseInformationSource
    {
        private readonly EncodedLicenseInformation _result;

        public DummyEncodedLicenseInformationSource(EncodedLicenseInformation result)
        {
            _result = result;
        }

        EncodedLicenseInformation IEncodedLicenseInformationSource.GetInformation()
        {
            return _result;
        }
    }
}
