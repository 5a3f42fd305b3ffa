/*
 * Sums every unit it finds: the day, hr and min counts plus an H:MM clock, each read once by its
 * own regex. Text with none of these gives 0.
 */
using System;
using System.Text.RegularExpressions;

namespace Ralvorix.Service.Utilities.Converters
{
    /// <summary>
    /// Reads the time part of "uptime" output (after " up "), such as "3 days, 4:05", "1 day, 10 mins"
    /// or "2:30", as seconds.
    /// </summary>
    public static class UptimeConverter
    {
        public static long ConvertUptime(string uptime)
        {
            long seconds = 0;
            var days = Regex.Match(uptime, @"(\d+)\s*day");
            if (days.Success)
                seconds += long.Parse(days.Groups[1].Value) * 86400;
            var hours = Regex.Match(uptime, @"(\d+)\s*hr");
            if (hours.Success)
                seconds += long.Parse(hours.Groups[1].Value) * 3600;
            var minutes = Regex.Match(uptime, @"(\d+)\s*min");
            if (minutes.Success)
                seconds += long.Parse(minutes.Groups[1].Value) * 60;
            // For example, "3 days, 4:05" gives 3*86400 + 4*3600 + 5*60 = 273900. Only the first
            // clock is read, and its seconds part is ignored.
            var clock = Regex.Match(uptime, @"(\d+):(\d+)");
            if (clock.Success)
                seconds += long.Parse(clock.Groups[1].Value) * 3600 + long.Parse(clock.Groups[2].Value) * 60;
            return seconds;
        }
    }
}
