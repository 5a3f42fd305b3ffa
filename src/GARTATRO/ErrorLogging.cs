/*
 * Static front over one log4net logger named after this class: each method hands its message or
 * exception to that shared Logger at error, info or debug level.
 */
using System;
using System.Reflection;
using log4net;

namespace GARTATRO
{
    /// <summary>The web console's error log, through log4net (configured from Log4Net.config at start).</summary>
    public static class ErrorLogging
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void LogToFile(Exception ex)
        {
            // An empty message makes the exception itself the only logged content.
            LogToFile(ex, "");
        }

        public static void LogToFile(Exception ex, string info)
        {
            Logger.Error(info, ex);
        }

        public static void Info(string message)
        {
            Logger.Info(message);
        }

        public static void Debug(string message)
        {
            Logger.Debug(message);
        }

        public static void Error(object message)
        {
            Logger.Error(message);
        }
    }
}
