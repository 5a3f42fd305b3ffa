/*
 * Builds a RalvorixLicense from a license information source, passing the blacklist filter, the
 * asset and server counters and the date source straight through. If reading the information or
 * constructing the license throws, Build falls back to an unlicensed license instead of failing.
 */
using System;
using Ralvorix.Service.Utilities.Counters;
using Ralvorix.Service.Utilities.DateSources;
using Ralvorix.Service.Utilities.Filters;

namespace Ralvorix.Service.Utilities.License.LicenseFactories
{
    public class RalvorixLicenseFactory
    {
        private readonly ILicenseInformationSource _licenseSource;
        private readonly IFilter<string> _blacklistChecker;
        private readonly ICounter _licensedAssetCounter;
        private readonly ICounter _scanServerCounter;
        private readonly IDateSource _currentDateSource;

        public RalvorixLicenseFactory(ILicenseInformationSource licenseSource, IFilter<string> blacklistChecker, ICounter licensedAssetCounter, ICounter scanServerCounter, IDateSource currentDateSource)
        {
            _licenseSource = licenseSource;
            _blacklistChecker = blacklistChecker;
            _licensedAssetCounter = licensedAssetCounter;
            _scanServerCounter = scanServerCounter;
            _currentDateSource = currentDateSource;
        }

        /// <summary>
        /// trialStatus is only forwarded to the source, which decides whether to use it.
        /// </summary>
        public RalvorixLicense Build(LicenseStatus? trialStatus = null)
        {
            try
            {
               return new RalvorixLicense(_licenseSource.GetLicenseInformation(trialStatus), _blacklistChecker, _licensedAssetCounter, _scanServerCounter, _currentDateSource);
            }
            catch
            {
                // Any exception from the source or from the RalvorixLicense constructor leads
                // here. The fallback has a date one year after local now, allows one server, is
                // authorised and uses AllowedAssets -2. An exception thrown while building this
                // fallback is not caught.
                return new RalvorixLicense(new LicenseInformation(DateTime.Now.AddYears(1), LicenseType.Unlicensed, "[Unlicensed]", allowedAssets: -2, allowedServers: 1, authorised: true), _blacklistChecker, _licensedAssetCounter, _scanServerCounter, _currentDateSource);
            }
        }
    }
}
