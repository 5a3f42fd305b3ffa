/*
 * Works out the next scheduled run after the last one. Overloads take DateTime or long values, and
 * each form can also take an explicit current time.
 */
using System;

namespace Ralvorix.Echo.Client.IBL
{
    public interface ISchedule
    {
        DateTime GetNextSchedule(DateTime lastExecute);
        DateTime GetNextSchedule(DateTime lastExecute, DateTime now);
        long GetNextSchedule(long lastExecute);
        long GetNextSchedule(long lastExecute, long now);
    }
}
