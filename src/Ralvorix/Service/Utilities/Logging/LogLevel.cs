/*
 * Log levels that follow the syslog severities 0 to 7, where a lower number is more severe, plus
 * Off at -1 and Verbose at 8.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralvorix.Service.Utilities.Logging
{
    public enum LogLevel
    {
        Off = -1,
        Emergency = 0,

        Alert = 1,

        Critical = 2,

        Error = 3,

        Warning = 4,

        Notice = 5,

        Informational = 6,

        Debug = 7,

        [SuppressMessage("Microsoft.Design", "CA1720", Justification = "Standard syslog level defined in RFC5424")]
        Verbose = 8
    }
}
