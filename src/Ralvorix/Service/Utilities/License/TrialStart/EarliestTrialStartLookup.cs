/*
 * Combines several trial start lookups and reports the earliest date that any of them returns.
 */
using System;
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.License.TrialStart
{
    public class EarliestTrialStartLookup : ITrialStartLookup
    {
        private readonly IEnumerable<ITrialStartLookup> _trialStarts;

        public EarliestTrialStartLookup(params ITrialStartLookup[] trialStarts)
        {
            _trialStarts = trialStarts;
        }
        public DateTime? GetTrialStart()
        {
            DateTime? earliest = null;
            foreach (var trialStart in _trialStarts)
            {
                var result = trialStart.GetTrialStart();
                if (result == null)
                    continue;
                // Sources that return null are skipped, and on a tie the first date found is kept.
                // Dates are compared by raw Ticks, so DateTime.Kind is ignored. With no sources,
                // or only null results, the result is null.
                if (earliest == null || result.Value.Ticks < earliest.Value.Ticks)
                    earliest = result;
            }

            return earliest;
        }
    }
}
