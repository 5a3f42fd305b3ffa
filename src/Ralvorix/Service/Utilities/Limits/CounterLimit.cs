/*
 * Asks the counter for a fresh count on every check and reports over limit only when the count is
 * strictly greater than the limit. With a limit of 100, a count of 100 passes and 101 is over.
 */
using System;
using System.Linq;
using Ralvorix.Service.Utilities.Counters;


namespace Ralvorix.Service.Utilities.Limits
{
    public class CounterLimit : ILimit
    {
        private readonly ICounter _licensedAssetCounter;
        private readonly int _limit;

        public CounterLimit(int limit, ICounter counter)
        {
            _limit = limit;
            _licensedAssetCounter = counter;
        }

        public bool IsOverLimit()
        {
            var count = _licensedAssetCounter.Count();

            return count > _limit;
        }
    }
}
