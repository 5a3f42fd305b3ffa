/*
 * Computes the next run time, in DateTime ticks, for a one-off or recurring job. CreateSchedule
 * picks one of three nested implementations: a single run, a plain fixed-interval run, or a
 * fixed-interval run filtered by weekday and day-of-month bits. The recurring forms place slots at
 * start plus whole intervals, skip a slot the last run hit within a tolerance, and jump past
 * missed slots when a current time is given. A result of 0 means no further run.
 */
using System;

namespace Ralvorix.Service.Utilities
{
    public abstract class Schedule
    {
        /// <summary>
        /// Masks that select every weekday or every month day, with 0 meaning no restriction,
        /// produce the simpler DailySchedule; any other mask needs the day-by-day search in
        /// WeekMonthSchedule.
        /// </summary>
        public static Schedule CreateSchedule(long start, long interval, byte weekDays = 0x00, uint monthDays = 0x00)
        {
            if (interval <= 0)
                return new OnceSchedule(start);
            if ((weekDays == 0xFF || weekDays == 0x7F || weekDays == 0x00) &&
                (monthDays == 0xFFFFFFFFu || monthDays == int.MaxValue || monthDays == 3221225471u || monthDays == 0x00))
                return new DailySchedule(start, interval);
            return new WeekMonthSchedule(start, interval, weekDays, monthDays);
        }

        public DateTime getNextSchedule(DateTime lastExecute)
        {
            return new DateTime(getNextSchedule(lastExecute.Ticks));
        }

        public DateTime getNextSchedule(DateTime lastExecute, DateTime now)
        {
            return new DateTime(getNextSchedule(lastExecute.Ticks, now.Ticks));
        }

        public abstract long getNextSchedule(long lastExecute);

        public abstract long getNextSchedule(long lastExecute, long now);

        #region Nested type: DailySchedule

        sealed class OnceSchedule : Schedule
        {
            readonly long _start;
            public OnceSchedule(long start)
            {
                this._start = start;
            }

            static readonly long _1Ticks = new TimeSpan(24, 0, 0).Ticks;

            /// <summary>
            /// Returns start until a run at or after start has been recorded, then 0.
            /// </summary>
            public override long getNextSchedule(long lastExecute)
            {
                return lastExecute < this._start ? this._start : 0;
            }

            public override long getNextSchedule(long lastExecute, long now)
            {
                long toTime = this.getNextSchedule(lastExecute);
                // The single run is dropped once more than a day has passed since its start, so a
                // late check does not fire it; a 0 result stays 0.
                return toTime + Schedule.OnceSchedule._1Ticks < now ? 0 : toTime;
            }
        }

        sealed class DailySchedule : Schedule
        {
            readonly   long _Interval;
            readonly long _start;
            readonly long _tolerance;
            public DailySchedule(long start, long interval)
            {
                this._start = start;
                this._Interval = interval;
                // Tolerance is a quarter of the interval, capped at one day for intervals over two
                // days and at one hour otherwise; a 24 h interval gives min(6 h, 1 h) = 1 h.
                this._tolerance = interval/4;
                long maxTor = interval > Schedule.toleranceMaxDaily ? Schedule.toleranceMinDailyInterval : Schedule.toleranceMinDaily;
                if (this._tolerance > maxTor)
                    this._tolerance = maxTor;
            }

            public override long getNextSchedule(long lastExecute)
            {
                return this.getNextSchedule(lastExecute, 0);
            }

            public override long getNextSchedule(long lastExecute, long now)
            {
                // Rounds lastExecute up to a slot: with start 0, a 24 h interval and lastExecute
                // 23.5 h this gives 24 h, which lies within the 1 h tolerance of 23.5 h, so the
                // next step moves it to 48 h.
                long toTime = this._start + this._Interval*((long) Math.Ceiling((double) (lastExecute - this._start)/this._Interval));
                if (toTime < lastExecute + this._tolerance)
                    toTime += this._Interval;
                if (toTime < this._start)
                    toTime = this._start;
                // With a current time and an interval over ten minutes, fromTime is the slot at or
                // after now, pulled back one interval while now is still within tolerance of the
                // previous slot; with now at 48.5 h, fromTime is 72 h, then 48 h because 48.5 <
                // 49.
                if (now > 0 && this._Interval > Schedule.toleranceDailyMin)
                {
                    long fromTime = this._start + this._Interval*(long) Math.Ceiling((double) (now - this._start)/this._Interval);
                    if (now < fromTime + this._tolerance - this._Interval)
                        fromTime -= this._Interval;
                    if (toTime < fromTime)
                        toTime = fromTime;
                }

                return toTime;
            }
        }

        #endregion

        /// <summary>
        /// Thresholds shared by the nested schedules: an interval above two days raises the
        /// DailySchedule tolerance cap from one hour to one day, and ten minutes is the interval at
        /// or below which catch-up is skipped.
        /// </summary>
        readonly static long toleranceMaxDaily = new TimeSpan(2, 0, 0, 0).Ticks;
        readonly static long toleranceMinDaily = new TimeSpan(0, 1, 0, 0).Ticks;

        readonly static long toleranceMinDailyInterval = new TimeSpan(1, 0, 0, 0).Ticks;
        readonly static long toleranceDailyMin = new TimeSpan(0, 0, 10, 0).Ticks;
        #region Nested type: WeekMonthSchedule

        sealed class WeekMonthSchedule : Schedule
        {
            readonly bool _includeLastDay;
            readonly long _interval;
            readonly long _start;
            readonly long _tolerance;
            readonly bool[] days = new bool[31];
            readonly bool[] weekDays = new bool[7];

            public WeekMonthSchedule(long start, long interval, byte weekDays = 0x00, uint monthDays = 0x00)
            {
                this._start = start;
                this._interval = interval;
                this._tolerance = interval/4;
                if (this._tolerance > toleranceMinDailyInterval)
                    this._tolerance = toleranceMinDailyInterval;
                // Bit i of weekDays maps to DayOfWeek i, with Sunday as 0; 0, 0xFF and 0x80 are
                // all treated as every day of the week.
                uint aux = weekDays == 0xFF || weekDays == 0x00 || weekDays == 0x80 ? 0xFF : (uint) weekDays;
                for (int i = 0; i < this.weekDays.Length; ++i)
                {
                    this.weekDays[i] = (aux & 0x01) == 0x01;
                    aux = aux >> 1;
                }

                // Bits 0 to 30 mark days 1 to 31; after 31 shifts the low bit left over is bit 31,
                // which marks the last day of any month.
                aux = monthDays == 0x00 ? 0xFFFFFFFFu : monthDays;
                for (int i = 0; i < this.days.Length; ++i)
                {
                    this.days[i] = (aux & 0x01) == 0x01;
                    aux = aux >> 1;
                }

                this._includeLastDay = (aux & 0x01) == 0x01;
            }

            public override long getNextSchedule(long lastExecute)
            {
                return this.getNextSchedule(lastExecute, 0);
            }

            public override long getNextSchedule(long lastExecute, long now)
            {
                long toTime = this._start + this._interval*(long) Math.Ceiling((double) (lastExecute - this._start)/this._interval);
                if (toTime < lastExecute + this._tolerance)
                    toTime += this._interval;
                if (toTime < this._start)
                    toTime = this._start;
                if (now > 0 && this._interval > toleranceDailyMin)
                {
                    long fromTime = this._start + this._interval*(long) Math.Ceiling((double) (now - this._start)/this._interval);
                    if (now < fromTime + this._tolerance - this._interval)
                        fromTime -= this._interval;
                    if (toTime < fromTime)
                        toTime = fromTime;
                }

                // Tests at most 367 slots. A slot on an unselected day moves forward by the
                // smallest multiple of the interval that reaches the next midnight: a 6 h interval
                // at 14:00 takes ceil(10/6) = 2 steps, landing at 02:00. If nothing matches, 0 is
                // returned.
                for (int c = 0; c <= 366; ++c)
                {
                    DateTime int_aux = new DateTime(toTime);
                    if (this.weekDays[(int) int_aux.DayOfWeek] &&
                        (this.days[int_aux.Day - 1] || (this._includeLastDay && DateTime.DaysInMonth(int_aux.Year, int_aux.Month) == int_aux.Day)))
                        return toTime;
                    toTime += this._interval*(long) Math.Ceiling((double) (toleranceMinDailyInterval - int_aux.TimeOfDay.Ticks)/this._interval);
                }

                return 0;
            }
        }
    }

        #endregion
}
