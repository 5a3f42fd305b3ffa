/*
 * Hosts the client as a Windows service named SolroZo. Main waits three seconds, logs, and hands
 * one instance to ServiceBase.Run. The constructor builds a single ServiceStart: OnStart starts
 * its scan task and OnStop cancels it. OnStart also sends unhandled exceptions from anywhere in
 * the process to the log.
 */
namespace Ralvorix.Echo.Client.WindowsService
{
    using log4net;
    using System;
    using System.ServiceProcess;
    using System.Threading;

    internal class LsEchoClientService : ServiceBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(nameof(LsEchoClientService));
        private ServiceStart _serviceStart;

        public LsEchoClientService()
        {
            this.InitializeComponent();
            // OnStart should run at most once per instance, because the task that Start launches
            // can be started only once.
            this._serviceStart = new ServiceStart();
        }

        protected override void Dispose(bool disposing)
        {  
            base.Dispose(disposing);
        }

        [MTAThread]
        public static void Main()
        {
            Thread.Sleep((int)TimeSpan.FromSeconds(3).TotalMilliseconds);
            Logger.Info("Starting SolroZo");
            try
            {
                ServiceBase.Run(new ServiceBase[]
                    {
                        new LsEchoClientService()
                    });
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Rethrowing after logging lets the failure end the process, so it does not exit
                // as if Run had succeeded.
                throw;
            }
        }

        private void HandleAll(object sender, UnhandledExceptionEventArgs e)
        {
            Tools.Log.Error((Exception)e.ExceptionObject);
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.ServiceName = "SolroZo";
        }

        protected override void OnStart(string[] args)
        {
            Tools.Log.Info("=== Service started ===");
            // The handler only logs. It cannot keep the process from ending after an unhandled
            // exception.
            AppDomain.CurrentDomain.UnhandledException += HandleAll;
            this._serviceStart.Start();
        }

        protected override void OnStop()
        {
            Tools.Log.Verbose("Stopping service...");
            // This cancels the token, which ends the scan loop's wait; a pass in progress runs
            // to its end first.
            this._serviceStart.Stop();
            Tools.Log.Info("=== Service Stopped ===");
        }
    }
}
