/*
 * Turns one database row into a weekly schedule and decides whether a scan is due. The constructor
 * reads seven per-day enabled flags and, for each enabled day, a time of day from a DateTime
 * column. Column names are built from the subclass's prefix and suffix properties around day
 * tokens such as "MonFrom". IsScheduledNow returns true when ScanNow is set. Otherwise it returns
 * true only when today's start time has passed and no scan has run since that time today.
 */
using System;
using System.Data;

namespace Ralvorix.Service.Utilities.Caching
{
	public abstract class CachedSchedule
	{
		private DateTime? m_lastScan;

		private readonly bool m_scanNow;
		/// <summary>
		/// Indexed by DayOfWeek, where Sunday is 0. A null entry means the day is disabled.
		/// </summary>
		private readonly TimeSpan?[] m_schedule;

		protected CachedSchedule(DataRow row, DateTime? lastScan, bool scanNow)
		{
			// These abstract properties are read inside the base constructor, before any subclass
			// constructor body runs, so an override must not rely on state set in that body.
			var mon = Utils.FixDbNull<bool>(row[EnabledColumnNamePrefix + "MonFrom" + EnabledColumnNameSuffix]);
			var tue = Utils.FixDbNull<bool>(row[EnabledColumnNamePrefix + "TueFrom" + EnabledColumnNameSuffix]);
			var wed = Utils.FixDbNull<bool>(row[EnabledColumnNamePrefix + "WedFrom" + EnabledColumnNameSuffix]);
			var thu = Utils.FixDbNull<bool>(row[EnabledColumnNamePrefix + "ThuFrom" + EnabledColumnNameSuffix]);
			var fri = Utils.FixDbNull<bool>(row[EnabledColumnNamePrefix + "FriFrom" + EnabledColumnNameSuffix]);
			var sat = Utils.FixDbNull<bool>(row[EnabledColumnNamePrefix + "SatFrom" + EnabledColumnNameSuffix]);
			var sun = Utils.FixDbNull<bool>(row[EnabledColumnNamePrefix + "SunFrom" + EnabledColumnNameSuffix]);

			m_schedule = new TimeSpan?[7];

			if (mon)
				m_schedule[(int)DayOfWeek.Monday] = Utils.FixDbNull<DateTime>(row[ScheduleColumnNamePrefix + "MonFrom" + ScheduleColumnNameSuffix]).TimeOfDay;
			if (tue)
				m_schedule[(int)DayOfWeek.Tuesday] = Utils.FixDbNull<DateTime>(row[ScheduleColumnNamePrefix + "TueFrom" + ScheduleColumnNameSuffix]).TimeOfDay;
			if (wed)
				m_schedule[(int)DayOfWeek.Wednesday] = Utils.FixDbNull<DateTime>(row[ScheduleColumnNamePrefix + "WedFrom" + ScheduleColumnNameSuffix]).TimeOfDay;
			if (thu)
				m_schedule[(int)DayOfWeek.Thursday] = Utils.FixDbNull<DateTime>(row[ScheduleColumnNamePrefix + "ThuFrom" + ScheduleColumnNameSuffix]).TimeOfDay;
			if (fri)
				m_schedule[(int)DayOfWeek.Friday] = Utils.FixDbNull<DateTime>(row[ScheduleColumnNamePrefix + "FriFrom" + ScheduleColumnNameSuffix]).TimeOfDay;
			if (sat)
				m_schedule[(int)DayOfWeek.Saturday] = Utils.FixDbNull<DateTime>(row[ScheduleColumnNamePrefix + "SatFrom" + ScheduleColumnNameSuffix]).TimeOfDay;
			if (sun)
				m_schedule[(int)DayOfWeek.Sunday] = Utils.FixDbNull<DateTime>(row[ScheduleColumnNamePrefix + "SunFrom" + ScheduleColumnNameSuffix]).TimeOfDay;


			LastScan = lastScan;
			m_scanNow = scanNow;
		}

		protected abstract string EnabledColumnNamePrefix { get; }
		
		protected abstract string EnabledColumnNameSuffix { get; }

		protected abstract string ScheduleColumnNamePrefix { get; }

		protected abstract string ScheduleColumnNameSuffix { get; }

		public DateTime? LastScan
		{
			get { return m_lastScan; }
			protected set { m_lastScan = value; }
		}

		public bool ScanNow => m_scanNow;

		public TimeSpan? GetSchedule(DayOfWeek day)
		{
			return m_schedule[(int)day];
		}

		public bool IsScheduledNow(DateTime now)
		{
			if (ScanNow)
				return true;
			
			var timeOfDay = GetSchedule(now.DayOfWeek);

			if (timeOfDay == null || timeOfDay > now.TimeOfDay)
			{
				return false;
			}

			// && binds tighter than ||. Example: today's start is 08:00 and now is 09:30. A last
			// scan yesterday, or today at 07:00, returns true, while a last scan today at 08:15
			// returns false.
			return !LastScan.HasValue || LastScan.Value.Date < now.Date ||
				   LastScan.Value.Date == now.Date && LastScan.Value.TimeOfDay < timeOfDay;
		}
	}
}
