/*
 * Builds a TrialLicense from the stored trial start, a trial length in days and the current date,
 * and passes the asset and server counters through. Its window test matches AgentTrialChecker.
 * Inside the window it gives ValidKey with the end date, and outside it gives ExpiredKey.
 */
using System;
using Ralvorix.Service.Utilities.Counters;
using Ralvorix.Service.Utilities.DateSources;
using Ralvorix.Service.Utilities.License.TrialStart;

namespace Ralvorix.Service.Utilities.License.LicenseFactories
{
    public class TrialLicenseFactory
    {
        private readonly ITrialStartLookup _trialStart;
        private readonly IDateSource _currentDateSource;
        private readonly int _trialLengthDays;
        private readonly ICounter _licensedAssetCounter;
        private readonly ICounter _scanServerCounter;

        public TrialLicenseFactory(ITrialStartLookup trialStart, IDateSource currentDateSource, int trialLengthDays, ICounter licensedAssetCounter, ICounter scanServerCounter)
        {
            _trialStart = trialStart;
            _currentDateSource = currentDateSource;
            _trialLengthDays = trialLengthDays;
            _licensedAssetCounter = licensedAssetCounter;
            _scanServerCounter = scanServerCounter;
        }

        public TrialLicense Build()
        {
            var trialStart = _trialStart.GetTrialStart();

            if (trialStart == null)
            {
                // With no recorded start the trial counts as expired, and the date is zero ticks,
                // the smallest DateTime.
                return new TrialLicense(LicenseStatus.ExpiredKey, new DateTime(0), _licensedAssetCounter, _scanServerCounter);
            }

            var expirationDate = trialStart.Value.AddDays(_trialLengthDays);
            var currentDate = _currentDateSource.GetDate();

            // Example: the end is start plus 14 days. At that exact moment currentDate is not
            // greater, so the key is still valid. A current date before the start is treated as
            // expired.
            if (currentDate > expirationDate || currentDate < trialStart)
            {
                return new TrialLicense(LicenseStatus.ExpiredKey, expirationDate, _licensedAssetCounter, _scanServerCounter);
            }

            return new TrialLicense(LicenseStatus.ValidKey, expirationDate, _licensedAssetCounter, _scanServerCounter);
        }
    }
}
