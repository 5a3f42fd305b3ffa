using System;

namespace Ralvorix.Service.Utilities.Logging
{
    /// <summary>
    /// Discards every message and exception, for callers that need an ILogger but no output.
    /// </summary>
    public class DummyLogger : ILogger
    {
        public DummyLogger()
        {
        }

        public void Log(LogLevel level, string message, Exception e = null)
        {
            // Do nothing (just so we have some logger implementation that does nothing)    
        }
    }
}
