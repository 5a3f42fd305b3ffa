/*
 * Starts a set of jobs and owns the timers it creates for them. A job with a zero interval runs
 * once on a background task. Every other job gets a timer whose Elapsed event calls its OnExecute,
 * plus a task that waits an initial delay, starts the timer and runs the job once straight away.
 * Dispose, also reached through Stop, cancels the token given to those tasks and stops and
 * disposes every timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Ralvorix.Service.Utilities.Jobs
{
    public class JobRunner : IDisposable
    {
        private readonly List<IJobDefinition> _jobs;
        private readonly List<Timer> _timers = new List<Timer>();
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public JobRunner(List<IJobDefinition> jobs)
        {
            _jobs = jobs;
        }

        public void Start()
        {
            foreach (var job in _jobs)
            {
                if (job.Interval == TimeSpan.Zero)
                {
                    // Execute is called directly here, not through OnExecute, so these runs get no
                    // overlap check, no logging and no exception catch.
                    Task.Factory.StartNew(() => job.Execute(), _cts.Token, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
                    continue;
                }

                var timer = new Timer(job.Interval.TotalMilliseconds);

                timer.Elapsed += job.OnExecute;

                _timers.Add(timer);

                // Example: InitialDelay 5s and Interval 60s give 65000 ms, or 5000 ms when
                // TriggerOnStartup is set. The first run follows that wait, and after that the
                // timer fires once per interval.
                var initialInterval = (int)(job.InitialDelay.TotalMilliseconds + (job.TriggerOnStartup ? 0 : job.Interval.TotalMilliseconds));
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(initialInterval);
                    timer.Start();
                    job.OnExecute(timer, null);
                }, _cts.Token, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            }
        }

        public void Dispose()
        {
            _cts.Cancel();
            _cts.Dispose();
            foreach (var timer in _timers)
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        public void Stop() => Dispose();
    }
}
