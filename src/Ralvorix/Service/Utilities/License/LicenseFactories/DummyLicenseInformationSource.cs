/*
 * Returns the LicenseInformation given at construction on every call and ignores the trialStatus
 * argument, so callers always receive one fixed license.
 */
namespace Ralvorix.Service.Utilities.License.LicenseFactories
{
    public class DummyLicenseInformationSource : ILicenseInformationSource
    {
        private readonly LicenseInformation _result;

        public DummyLicenseInformationSource(LicenseInformation result)
        {
            _result = result;
        }

        public LicenseInformation GetLicenseInformation(LicenseStatus? trialStatus = null)
        {
            return _result;
        }
    }
}
