/*
 * Writes weekly scan schedules: for each of seven days a day value and a time, plus the Recurring,
 * Waittime and Minutes settings, all bound from one ScanSchedule through a shared parameter array.
 * AddSchedule returns the new ScheduleId, which another table then holds. UpdateSchedule and
 * DeleteSchedule find the schedule through that stored id, given the table name, its id column and
 * the target id.
 */
using GARTATRO.Models;

namespace GARTATRO.DAL
{
    /// <summary>The weekly schedules of the cloud scanning targets (tsysScanSchedule).</summary>
    public static class ScanScheduleRepository
    {
        private const string Columns = "Day1, Day2, Day3, Day4, Day5, Day6, Day7, Day1Time, Day2Time, Day3Time, Day4Time, Day5Time, Day6Time, Day7Time, Recurring, Waittime, Minutes";

        public static int AddSchedule(ScanSchedule schedule)
        {
            int scheduleId;
            DB.ExecuteInsert("INSERT INTO tsysScanSchedule (" + Columns + ") VALUES (@d1, @d2, @d3, @d4, @d5, @d6, @d7, @t1, @t2, @t3, @t4, @t5, @t6, @t7, @recurring, @waittime, @minutes)",
                out scheduleId, Parameters(schedule));
            return scheduleId;
        }

        /// <summary>Writes the schedule over the one that the target row of that table holds.</summary>
        public static void UpdateSchedule(ScanSchedule schedule, string table, string idColumn, int targetId)
        {
            // The shared array is copied into a list so that @targetid can be appended for the
            // subquery.
            var parameters = new System.Collections.Generic.List<System.Data.IDbDataParameter>(Parameters(schedule));
            parameters.Add(DB.NewDBParameter("@targetid", targetId));
            // The table and idColumn names are put into the SQL text, and only targetId is bound.
            // If the target row is missing or holds a null ScheduleId, the subquery gives null and
            // no schedule is updated.
            DB.ExecuteNonQuery(@"UPDATE tsysScanSchedule SET Day1 = @d1, Day2 = @d2, Day3 = @d3, Day4 = @d4, Day5 = @d5, Day6 = @d6, Day7 = @d7,
                Day1Time = @t1, Day2Time = @t2, Day3Time = @t3, Day4Time = @t4, Day5Time = @t5, Day6Time = @t6, Day7Time = @t7,
                Recurring = @recurring, Waittime = @waittime, Minutes = @minutes
                WHERE ScheduleId = (SELECT ScheduleId FROM " + table + " WHERE " + idColumn + " = @targetid)", parameters.ToArray());
        }

        public static void DeleteSchedule(string table, string idColumn, int targetId)
        {
            // Only the schedule row is deleted. The row in the target table keeps its ScheduleId
            // value.
            DB.ExecuteNonQuery("DELETE FROM tsysScanSchedule WHERE ScheduleId = (SELECT ScheduleId FROM " + table + " WHERE " + idColumn + " = @targetid)",
                DB.NewDBParameter("@targetid", targetId));
        }

        /// <summary>
        /// These parameter names serve both the INSERT and the UPDATE, so they must stay in line
        /// with both statements.
        /// </summary>
        private static System.Data.IDbDataParameter[] Parameters(ScanSchedule s)
        {
            return new System.Data.IDbDataParameter[]
            {
                DB.NewDBParameter("@d1", s.Day1), DB.NewDBParameter("@d2", s.Day2), DB.NewDBParameter("@d3", s.Day3), DB.NewDBParameter("@d4", s.Day4),
                DB.NewDBParameter("@d5", s.Day5), DB.NewDBParameter("@d6", s.Day6), DB.NewDBParameter("@d7", s.Day7),
                DB.NewDBParameter("@t1", s.Day1Time), DB.NewDBParameter("@t2", s.Day2Time), DB.NewDBParameter("@t3", s.Day3Time), DB.NewDBParameter("@t4", s.Day4Time),
                DB.NewDBParameter("@t5", s.Day5Time), DB.NewDBParameter("@t6", s.Day6Time), DB.NewDBParameter("@t7", s.Day7Time),
                DB.NewDBParameter("@recurring", s.Recurring), DB.NewDBParameter("@waittime", s.Waittime), DB.NewDBParameter("@minutes", s.Minutes)
            };
        }
    }
}
