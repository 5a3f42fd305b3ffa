/*
 * Wraps one trigger as an ISchedule. The constructor builds a Schedule from the trigger's start
 * ticks, interval, and weekday and month-day masks. The four overloads pass straight through to
 * its getNextSchedule, in DateTime or tick form, with or without an explicit now.
 */
using System;
using Ralvorix.Echo.Client.IBL;
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Client.BL
{
    /// <summary>
    /// The schedule of one trigger of the group config, worked out by the service's Schedule.
    /// </summary>
    public class TriggerSchedule : ISchedule
    {
        private readonly Ralvorix.Service.Utilities.Schedule _schedule;

        public TriggerSchedule(Trigger trigger)
        {
            _schedule = Ralvorix.Service.Utilities.Schedule.CreateSchedule(trigger.StartDateTime.Ticks, trigger.Interval,
                (byte)trigger.WeekDays, (uint)trigger.MonthDays);
        }

        public DateTime GetNextSchedule(DateTime lastExecute) => _schedule.getNextSchedule(lastExecute);

        public DateTime GetNextSchedule(DateTime lastExecute, DateTime now) => _schedule.getNextSchedule(lastExecute, now);

        public long GetNextSchedule(long lastExecute) => _schedule.getNextSchedule(lastExecute);

        public long GetNextSchedule(long lastExecute, long now) => _schedule.getNextSchedule(lastExecute, now);
    }
}
