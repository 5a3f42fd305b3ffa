/*
 * Decorator that passes a log call, unchanged, to the wrapped logger only when the level filter
 * matches its level. Calls the filter rejects are dropped without any trace.
 */
using System;
using Ralvorix.Service.Utilities.Filters;

namespace Ralvorix.Service.Utilities.Logging
{
    public class LevelFilteredLogger : ILogger
    {
        private readonly IFilter<LogLevel> _logLevelFilter;
        private readonly ILogger _internalLogger;

        public LevelFilteredLogger(IFilter<LogLevel> levelFilter, ILogger internalLogger)
        {
            _logLevelFilter = levelFilter;
            _internalLogger = internalLogger;
        }

        public void Log(LogLevel level, string message, Exception e = null)
        {
            var isValidMatch = _logLevelFilter.IsMatch(level);

            if (!isValidMatch)
            {
                return;
            }
            // The level, message and exception are forwarded as given; this wrapper adds no
            // formatting of its own.
            _internalLogger.Log(level, message, e);
        }
    }
}
