using System;
using System.Timers;

namespace Ralvorix.Service.Utilities.Jobs
{
    /// <summary>
    /// A timer-driven job; JobName should be unique because it can serve as a registry key.
    /// </summary>
    public interface IJobDefinition
    {
        /// <summary>
        /// Can be used to skip a run while one is still active.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// The execution interval 
        /// </summary>
        TimeSpan Interval { get; set; }

        /// <summary>
        /// The initial delay when starting the job
        /// </summary>
        TimeSpan InitialDelay { get; set; }

        /// <summary>
        /// The name of the job
        /// </summary>
        /// <remarks>
        /// This value can be used as a registry key where the last execution time is stored, so it should be unique.
        /// </remarks>
        string JobName { get; }

        /// <summary>
        /// When true, the job is started when the timer is enabled (so it's executed immediatly)
        /// </summary>
        bool TriggerOnStartup { get; set; }

        /// <summary>
        /// If true, the timer is stopped when the job has started, and it is restarted when the job has finished. This prevents the job from executing overlapping occurrences
        /// </summary>
        bool TimerStopsWhenJobIsRunning { get; }

        /// <summary>
        /// This is the the main function where your code goes
        /// </summary>
        void Execute();

        /// <summary>
        /// Timer handler that calls Execute.
        /// </summary>
        void OnExecute(object sender, ElapsedEventArgs e);
    }
}
