/*
 * Base class for scheduled jobs. It holds the schedule settings that JobRunner reads (Interval,
 * InitialDelay, TriggerOnStartup) and provides OnExecute, the timer callback that wraps a
 * subclass's Execute. OnExecute skips a run while another is in progress and pauses the sending
 * timer during the run when asked. It logs the start, any exception and the elapsed time, then
 * resumes the timer.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Timers;
using Ralvorix.Service.Utilities.Jobs;
using log4net;
using Timer = System.Timers.Timer;

namespace Ralvorix.Service.Utilities.Jobs
{
    public abstract class JobDefinition : IJobDefinition
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        private readonly object _lock = new object();
        private bool _isRunning = false;

        /// <summary>
        /// When jobName is null, the concrete type's name is used, so every job has a name for its
        /// log lines.
        /// </summary>
        protected JobDefinition(TimeSpan interval, string jobName = null, bool timerStopsWhenJobIsRunning = true)
        {
            Interval = interval;
            JobName = jobName ?? GetType().Name;
            TimerStopsWhenJobIsRunning = timerStopsWhenJobIsRunning;
        }

        public bool IsRunning => _isRunning;

        private void SetIsRunning(bool value)
        {
            _isRunning = value;
        }

        public TimeSpan Interval { get; set; }

        public TimeSpan InitialDelay { get; set; }

        public string JobName { get; }

        public bool TriggerOnStartup { get; set; } = false;

        public bool TimerStopsWhenJobIsRunning { get; }

        public abstract void Execute();

        /// <summary>
        /// The event argument e is never read, so JobRunner can call this directly with null. A
        /// sender that is not a Timer leaves t null, and the stop and restart steps are skipped.
        /// </summary>
        public void OnExecute(object sender, ElapsedEventArgs e)
        {
            Timer t = sender as Timer;

            // A call that finds the flag set returns at once instead of waiting, so overlapping
            // timer ticks are dropped rather than queued.
            if (IsRunning)
            {
                Log.Debug($"{JobName} job skipping execution because it's already executing.");
                return;
            }

            Log.Info($"{($"{JobName}").PadRight(50)}");
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                lock (_lock)
                {
                    SetIsRunning(true);
                    // Execute runs under the invariant culture, so number and date formatting
                    // inside jobs does not follow the machine's locale.
                    Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                    if (TimerStopsWhenJobIsRunning)
                        t?.Stop();
                    Execute();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so one failed run does not stop later
                // timer ticks.
                Log.Error($"Error executing job {JobName}", ex);
            }
            finally
            {
                // Restarting in finally resumes the schedule even after a failure. Because Start
                // begins a fresh countdown, the next tick comes one full interval after the run
                // ends.
                if (TimerStopsWhenJobIsRunning)
                    t?.Start();

                SetIsRunning(false);
                sw.Stop();
                Log.Info($"{string.Format("{0} JobReport - Run done. Elapsed:  {1}ms", $"{JobName}".PadRight(50), sw.ElapsedMilliseconds)}");
            }
        }
    }
}
