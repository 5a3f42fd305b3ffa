/*
 * Trial start lookup that always returns the date given to its constructor, which may be null.
 */
using System;

namespace Ralvorix.Service.Utilities.License.TrialStart
{
    public class DummyTrialStart : ITrialStartLookup
    {
        public DummyTrialStart(DateTime? result)
        {
            _result = result;
        }

        private readonly DateTime? _result;
        public DateTime? GetTrialStart()
        {
            return _result;
        }
    }
}
