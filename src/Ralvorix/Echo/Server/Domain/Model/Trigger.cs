/*
 * Schedule definition holding a trigger type, schedule name, interval, week and month day values,
 * execution mode and start time. The constructor sets nothing, so the numeric fields start at
 * zero.
 */
using Ralvorix.Echo.Server.Domain.Enum;
using System;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class Trigger
    {
        public Trigger()
        {
        }

        public TriggerType Type { get; set; }

        public string ScheduleName { get; set; }

        public long Interval { get; set; }

        public int WeekDays { get; set; }

        public int MonthDays { get; set; }

        public ExecutionMode ExecutionMode { get; set; }

        public DateTime StartDateTime { get; set; }
    }
}
