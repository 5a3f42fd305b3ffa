/*
 * Matches levels whose enum value is at or above the stored one. With a stored value of 2, levels
 * 2 and 3 match and level 1 does not.
 */
using Ralvorix.Service.Utilities.Filters;

namespace Ralvorix.Service.Utilities.Logging
{
    public class MaximumLogLevelFilter : IFilter<LogLevel>
    {
        private readonly LogLevel _maximumLevel;

        public MaximumLogLevelFilter(LogLevel maximumLevel)
        {
            _maximumLevel = maximumLevel;
        }

        public bool IsMatch(LogLevel level)
        {
            return level >= _maximumLevel;
        }
    }
}
