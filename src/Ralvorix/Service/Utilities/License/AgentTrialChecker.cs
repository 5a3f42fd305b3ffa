/*
 * Decides from the stored trial start, a current-date source and a trial length in days whether
 * the agent is within its trial. CheckIfAgentTrialVersion returns the end date only while the
 * current date is inside that window. GetAgentTrialEndDate returns the end date whatever the
 * current date is.
 */
using System;
using Ralvorix.Service.Utilities.DateSources;
using Ralvorix.Service.Utilities.License.TrialStart;

namespace Ralvorix.Service.Utilities.License
{
    public class AgentTrialChecker
    {
        private readonly ITrialStartLookup _trialStart;
        private readonly IDateSource _currentDateSource;
        private readonly int _trialLengthDays;

        public AgentTrialChecker(ITrialStartLookup trialStart, IDateSource currentDateSource, int trialLengthDays)
        {
            _trialStart = trialStart;
            _currentDateSource = currentDateSource;
            _trialLengthDays = trialLengthDays;
        }

        public DateTime? CheckIfAgentTrialVersion()
        {
            var trialStart = _trialStart.GetTrialStart();

            if (trialStart == null)
            {
                return null;
            }

            var expirationDate = trialStart.Value.AddDays(_trialLengthDays);
            var currentDate = _currentDateSource.GetDate(); 

            // Example: with a 30-day trial, the end moment itself still counts as in trial,
            // because only a later date fails the test. A current date before the start also gives
            // null.
            if (currentDate > expirationDate || currentDate < trialStart)
            {
                return null;
            }

            return expirationDate;
        }

        public DateTime? GetAgentTrialEndDate()
        {
            // Gives null when no trial start is recorded, because the null-conditional skips
            // AddDays.
            var result = _trialStart.GetTrialStart()?.AddDays(_trialLengthDays);
            return result;
        }
    }
}
