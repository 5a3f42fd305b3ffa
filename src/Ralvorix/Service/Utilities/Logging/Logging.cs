/*
 * Static logging front end over one log4net logger. Every Info, DBG and LogSection overload builds
 * a single text line that ends up in Log.Info, while Warn and Error pass straight to log4net. DBG
 * calls are dropped unless IsInDebugMode is set. LogSection calls are filtered per section by
 * ShouldBeLogged, using levels that Initialize reads from appSettings. Until Initialize runs, the
 * section table is empty, so every section call is filtered out.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using log4net;

namespace Ralvorix.Service.Utilities.Logging
{
    public static class Logging
    {
        /// <summary>
        /// Maps each LogSection's integer value to its configured level; a negative level switches
        /// that section off.
        /// </summary>
        private static readonly IDictionary<int, int> SectionLevels;
        /// <summary>
        /// Default level taken from the LogData setting and used for sections that have no setting
        /// of their own. It stays Int32.MinValue when LogData is missing or invalid, which switches
        /// those sections off.
        /// </summary>
        private static int parsedLogLevel = Int32.MinValue;

        /// <summary>
        /// Set this to true if you need debug logging in builds released outside of Ralvorix.
        /// </summary>
        public static bool IsInDebugMode = false;
        private static readonly ILog Log;

        static Logging()
        {
            Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            // Capacity is set to the number of LogSection values, since Initialize adds exactly
            // one entry per value.
            SectionLevels = new Dictionary<int, int>(Enum.GetValues(typeof(LogSection)).Length);
        }

        public static void Info(IHasLoggingDescription asset, Exception exception, string message = null)
        {
            // The message is appended directly after LoggingDescription with no separator and is
            // followed by one space; a blank message adds nothing.
            var dump = asset.LoggingDescription;
            if (!string.IsNullOrWhiteSpace(message))
                dump += message + " ";

            Logging.Info(exception, dump);
        }

        public static void Info(IHasLoggingDescription asset, string message)
        {
            var dump = asset.LoggingDescription;
            if (!string.IsNullOrWhiteSpace(message))
                dump += message + " ";

            Logging.Info(dump);
        }

        public static void Info(Exception exception = null, string message = null)
        {
            var dump = string.Empty;
            if (string.IsNullOrWhiteSpace(message))
            {
                // The inner exception's message gets its own line only when it differs from the
                // outer message and is not already contained in it. For example, an outer "Load
                // failed: timeout" with inner "timeout" logs just the outer message and the stack
                // trace.
                if (exception != null)
                    dump = exception.InnerException != null
                               && exception.Message != exception.InnerException.Message
                               && !exception.Message.Contains(exception.InnerException.Message)
                               ? exception.Message + "\r\n" + exception.InnerException.Message + "\r\n" +
                                 exception.StackTrace
                               : exception.Message + "\r\n" + exception.StackTrace;
            }
            else
            {
                if (exception != null)
                    dump = exception.InnerException != null
                               && exception.Message != exception.InnerException.Message
                               && !exception.Message.Contains(exception.InnerException.Message)
                               ? message + " " + exception.Message + "\r\n" +
                                 exception.InnerException.Message + "\r\n" + exception.StackTrace
                               : message + " " + exception.Message + "\r\n" + exception.StackTrace;
                else
                    dump = message;
            }

            // With neither a message nor an exception, an empty string is logged.
            Logging.Info(dump);
        }

        public static void Info(string text)
        {
            Log.Info(text);
        }

        public static void DBG(IHasLoggingDescription asset, Exception exception, string message = null)
        {
            // Returns before any string is built when debug mode is off. Otherwise the "DBG: "
            // prefix makes even a null message non-blank, so the entry is always written.
            if (!IsInDebugMode) return;
            Logging.Info(asset, exception, "DBG: " + message);
        }

        public static void DBG(Exception exception, string message = null)
        {
            if (!IsInDebugMode) return;
            Logging.Info(exception, "DBG: " + message);
        }

        public static void DBG(string message)
        {
            if (!IsInDebugMode) return;
            Logging.Info("DBG: " + message);
        }

        public static void Warn(string message)
        {
            Log.Warn(message);
        }

        public static void Error(string message, Exception ex)
        {
            Log.Error(message, ex);
        }

        public static void Error(Exception ex)
        {
            Log.Error(ex);
        }

        public static void DBG(IHasLoggingDescription asset, string message)
        {
            if (!IsInDebugMode) return;
            Logging.Info(asset, "DBG: " + message);
        }

        public static void LogSection(LogSection section, LogLevel level, IHasLoggingDescription asset, Exception e,
            string message = null)
        {
            if (!ShouldBeLogged(section, level)) return;
            // The line starts with the section and level names in upper case. For example, values
            // named Scan and Warn would give "SCAN WARN " ahead of the message.
            Logging.Info(asset, e, section.ToString().ToUpperInvariant() + " " + level.ToString().ToUpperInvariant() +
                                   " " + message);
        }

        public static void LogSection(LogSection section, LogLevel level, IHasLoggingDescription asset, string message)
        {
            if (!ShouldBeLogged(section, level)) return;
            Logging.Info(asset, section.ToString().ToUpperInvariant() + " " + level.ToString().ToUpperInvariant() + " " +
                                message);
        }

        public static void LogSection(LogSection section, LogLevel level, Exception e = null, string message = null)
        {
            if (!ShouldBeLogged(section, level)) return;
            Logging.Info(e, section.ToString().ToUpperInvariant() + " " + level.ToString().ToUpperInvariant() + " " +
                            message);
        }

        public static void LogSection(LogSection section, LogLevel level, string message)
        {
            if (!ShouldBeLogged(section, level)) return;
            Logging.Info(section.ToString().ToUpperInvariant() + " " + level.ToString().ToUpperInvariant() + " " +
                         message);
        }

        /// <summary>
        /// Writes the message to the console and to the section's log.
        /// </summary>
        public static void InfoToScreen(LogSection section, LogLevel level, string message)
        {
            // The console copy is written even when the section filter then drops the log entry.
            Console.WriteLine(message);
            LogSection(section, level, message);
        }

        public static bool ShouldBeLogged(LogSection section, LogLevel level)
        {
            var result = false;
            int configuredLevel;
            // A section missing from the table, as before Initialize, is not logged. Otherwise a
            // level passes when the configured value is non-negative and the level's integer value
            // is at or below it. With 2 configured, levels 0 to 2 pass and 3 does not.
            if (SectionLevels.TryGetValue((int)section, out configuredLevel))
            {
                result = configuredLevel >= 0 && ((int)level <= configuredLevel);
            }
            return result;
        }

        /// <summary>
        /// Parses all loglevels from app.config and adds them to sectionLevels.
        /// </summary>
        public static void Initialize()
        {
            var logLevelAppSetting = ConfigurationManager.AppSettings["LogData"];
            var defaultLevel = 0;
            // LogData becomes the default only if it is an integer that names a defined LogLevel;
            // otherwise parsedLogLevel keeps its earlier value.
            if (!string.IsNullOrEmpty(logLevelAppSetting) && Int32.TryParse(logLevelAppSetting, out defaultLevel)
                && Enum.IsDefined(typeof(LogLevel), defaultLevel))
            {
                parsedLogLevel = defaultLevel;
                Logging.Info(string.Format("Log level set to: {0}", ((LogLevel)parsedLogLevel)));
            }

            foreach (var section in Enum.GetValues(typeof(LogSection)))
            {
                // Dictionary.Add throws on an existing key, so a second call to Initialize fails
                // here.
                SectionLevels.Add((int)section, parseSectionLogLevel((LogSection)section));
            }
        }

        private static int parseSectionLogLevel(LogSection section)
        {
            // Reads the appSettings key that equals the section name. A missing or non-integer
            // value falls back to the default. Any integer is accepted as it is, even one LogLevel
            // does not define, and a negative value turns the section off.
            var setting = ConfigurationManager.AppSettings[section.ToString()];
            if (string.IsNullOrEmpty(setting))
                return parsedLogLevel;
            int level;
            if (!int.TryParse(setting, out level))
                return parsedLogLevel;
            if (level != Int32.MinValue)
                Logging.Info(string.Format("{0} Log level set to: {1}", section, ((LogLevel)level)));
            return level;
        }

        /// <summary>
        /// Removes quotes from the specified string.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string UnQuote(string data)
        {
            // Removes every double quote, not only surrounding ones.
            return data.Replace("\"", "");
        }
    }
}
