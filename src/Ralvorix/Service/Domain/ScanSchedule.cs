/*
 * Decides when a scan is due, either a set number of minutes or hours after the last scan, or at a
 * set time on chosen weekdays. IsScheduledNow uses recurring mode when Recurring is set with a
 * positive Waittime, and the weekday mode otherwise. Clone copies every field, all of them value
 * types, so later changes to either schedule do not affect the other.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class ScanSchedule
    {
        public int ScheduleId { get; set; }
        
        public bool Day1 { get; set; }
        
        public bool Day2 { get; set; }
        
        public bool Day3 { get; set; }
        
        public bool Day4 { get; set; }
        
        public bool Day5 { get; set; }
        
        public bool Day6 { get; set; }
        
        public bool Day7 { get; set; }
        
        public DateTime Day1Time { get; set; }
        
        public DateTime Day2Time { get; set; }
        
        public DateTime Day3Time { get; set; }
        
        public DateTime Day4Time { get; set; }
        
        public DateTime Day5Time { get; set; }
        
        public DateTime Day6Time { get; set; }
        
        public DateTime Day7Time { get; set; }
        
        public bool Recurring { get; set; }
        
        public int Waittime { get; set; }
        
        public bool Minutes { get; set; }

        public ScanSchedule Clone()
        {
            var copy = new ScanSchedule
            {
                ScheduleId = this.ScheduleId,
                Day1 = this.Day1,
                Day2 = this.Day2,
                Day3 = this.Day3,
                Day4 = this.Day4,
                Day5 = this.Day5,
                Day6 = this.Day6,
                Day7 = this.Day7,
                Day1Time = this.Day1Time,
                Day2Time = this.Day2Time,
                Day3Time = this.Day3Time,
                Day4Time = this.Day4Time,
                Day5Time = this.Day5Time,
                Day6Time = this.Day6Time,
                Day7Time = this.Day7Time,
                Recurring = this.Recurring,
                Waittime = this.Waittime,
                Minutes = this.Minutes
            };

            return copy;
        }

        /// <summary>
        /// A null lastscanned never makes a schedule due in either mode, because each comparison
        /// with a null value is false.
        /// </summary>
        public bool IsScheduledNow(DateTime? lastscanned)
        {
            var now = DateTime.Now;

            // This is for the 'Recurring' option.
            if (Recurring && Waittime > 0)
            {
                // Due once the wait time has passed since the last scan.
                var waitTimeSpan = new TimeSpan(0, 0, Waittime * 60 * (this.Minutes ? 1 : 60));
                if (lastscanned + waitTimeSpan <= now)
                {
                    return true;
                }
            }
            else
            {
                // This is for the 'Days' option.
                // Day1 is Monday and Day7 is Sunday, as the scanning pages store them.
                var dayOfWeek = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
                // The DayN flag and the DayNTime value are found by building the property name
                // from the day number. If these properties were renamed, the lookup would give
                // null and that day would never be due.
                object val = GetType().GetProperty("Day" + dayOfWeek)?.GetValue(this, null);
                if (val != null && bool.Parse(val.ToString()))
                {
                    val = GetType().GetProperty("Day" + dayOfWeek + "Time")?.GetValue(this, null);
                    if (val != null)
                    {
                        DateTime v = (DateTime)val;
                        // Only the time of day of DayNTime is used. Example: with Day3 set to
                        // 14:00 and now Wednesday 15:30, a last scan on Tuesday or on Wednesday at
                        // 09:00 makes the scan due, while one at 14:10 today does not.
                        if (v.TimeOfDay < now.TimeOfDay // The scheduled time of today has passed
                            && (lastscanned < now.Date // When it was last scanned before today
                                || (lastscanned?.TimeOfDay < v.TimeOfDay))) // Or when it was last scanned before the schedule time.
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
