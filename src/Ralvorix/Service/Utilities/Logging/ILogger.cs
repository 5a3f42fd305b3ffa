/*
 * Logs a message at a level; the exception argument defaults to null.
 */
using System;

namespace Ralvorix.Service.Utilities.Logging
{
    public interface ILogger
    {
        void Log(LogLevel level, string message, Exception e = null);
    }
}
