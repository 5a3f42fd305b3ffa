using System;
using Ralvorix.Service.Utilities;
using Xunit;

namespace Tests.Service
{
    public class ScheduleTests
    {
        static readonly long Day = TimeSpan.FromDays(1).Ticks;

        // A weekly schedule on one weekday (bit 0 is Sunday, as the deployment page builds the
        // mask) runs next on that weekday at the start's time of day.
        [Fact]
        public void WeeklyScheduleRunsNextOnItsWeekday()
        {
            var start = new DateTime(2026, 1, 1, 9, 30, 0); // a Thursday
            var day = DayOfWeek.Monday;
            var schedule = Schedule.CreateSchedule(start.Ticks, Day, (byte)(1 << (int)day));

            DateTime next = schedule.getNextSchedule(new DateTime(2026, 3, 4, 12, 0, 0));

            Assert.Equal(day, next.DayOfWeek);
            Assert.Equal(start.TimeOfDay, next.TimeOfDay);
            Assert.InRange(next, new DateTime(2026, 3, 4, 12, 0, 0), new DateTime(2026, 3, 11, 12, 0, 0));
        }
    }
}
