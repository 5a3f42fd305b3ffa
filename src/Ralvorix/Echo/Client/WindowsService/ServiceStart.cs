/*
 * Runs the client's scan loop on a background task. The constructor creates a cancellation source
 * and an unstarted task bound to its token. Start launches the task and logs if it faults, and
 * Stop cancels and disposes the source. The task first fills ServiceLocator from the program
 * folder. It then removes other DalteLor uninstall entries, using the SolroZo.exe file version,
 * and checks the .NET Framework version, which can only log a warning. After that it repeats: read
 * the ini config, scan, save the config, wait.
 */
namespace Ralvorix.Echo.Client.WindowsService
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;
    using BL;
    using IBL;
    using Ralvorix.Echo.Server.Domain;
    using Ralvorix.Echo.Server.Domain.Model;
    using Ralvorix.Echo.Shared.Tools;
    using Tools;

    public class ServiceStart
    {
        public Thread CommunicationThread;
        private readonly Task _scanTask;
        private readonly CancellationTokenSource _tokenSource;        
        private readonly WaitHandle _stopped;
        public ServiceStart()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            this._tokenSource = new CancellationTokenSource();
            var token = this._tokenSource.Token;
            // Cancelling the token signals this handle, and that is how the loop's timed wait ends
            // early.
            this._stopped = token.WaitHandle;
            // The token stops the task if it is cancelled before the task starts; StartCore ends
            // its loop when it is cancelled later.
            this._scanTask = new Task(StartCore, token);
        }

        public void Start()
        {
            this._scanTask.Start();
            // This runs only when an exception escapes StartCore outside the loop's catch blocks,
            // for example during setup or while saving in the finally block.
            this._scanTask.ContinueWith(
                t => Tools.Log.Error("The scan task stopped because of an unexpected exception", t.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        private void StartCore()
        {
            ServiceLocator.Initialize(AppDomain.CurrentDomain.BaseDirectory);

            // Both lookups throw if Initialize registered no type for the interface, which faults
            // the task and is logged by Start's continuation.
            var scanningManager = ServiceLocator.GetInstance<IScanningManager>();
            var appSettings = ServiceLocator.GetInstance<IAppSettingsClient>();

            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolroZo.exe");
            var version = FileVersionInfo.GetVersionInfo(path);

            Tools.Log.Verbose("Client Version: "+  version.FileVersion);

            Tools.Log.Verbose("Cleaning up older versions...");
            // If SolroZo.exe has no file version, FileVersion is null and the cleanup does
            // nothing.
            RegCleaner.CleanUpOldDalteLorInstallersInRegistry(version.FileVersion);
            var iniManager = new Ralvorix.Echo.Client.BL.IniFileManagerCore("DalteLor.ini", "default");

            Tools.Log.Verbose("Reading ini file...");

            try
            {
                if (!DotNetVersion.IsVersion461Installed())
                {
                    Tools.Log.Warning("Agent can not scan: .NET Framework 4.6.1 or higher not detected");
                }
            }
            catch (Exception ex)
            {
                // Where there is no .NET Framework registry (Mono), the check cannot run.
                Tools.Log.Warning("Agent can not read the .NET Framework version: " + ex.Message);
            }
            
            // Passes are spaced by their run time plus the interval. With the 60-minute setting, a
            // pass that takes 5 minutes is followed by the next one about 65 minutes after it
            // began.
            while (!this._tokenSource.IsCancellationRequested)
            {
                // This empty config is the fallback: if GetConfig throws, the finally block saves
                // this default.
                var currentIniInformation = new EchoIniInfo();

                try
                {
                    currentIniInformation = iniManager.GetConfig();

                    scanningManager.ExecuteScan(appSettings, currentIniInformation, iniManager);
                }
                catch (EchoClientException cex)
                {
                    Tools.Log.Error(cex.ToString());
                }
                catch (EchoException eex)
                {
                    Tools.Log.Error(eex.ToString());
                }
                catch (EntryPointNotFoundException ex)
                {
                    Tools.Log.Error(
                        "Endpoint was not found. Is the Endpoint config correctly defined in the app.config",
                        ex
                    );
                }
                catch (CommunicationException cex)
                {
                    Tools.Log.Error("A communication error occurred.", cex);
                }
                catch (Exception ex)
                {
                    Tools.Log.Error("An unexpected exception was caused", ex);
                }
                finally
                {
                    // Saving in finally writes the config after every pass, including failed ones.
                    // An exception here escapes the loop and faults the task.
                    iniManager.SaveEchoSettings(currentIniInformation);

                    // The wait happens after the save, so the first scan runs straight away and
                    // each later scan starts after the full interval; Stop ends the wait.
                    this._stopped.WaitOne(TimeSpan.FromMinutes(appSettings.IntervalLimitInMinutes));
                }                    
            }
        }

        public void Stop()
        {
            this._tokenSource.Cancel();
            this._tokenSource.Dispose();
        }

        public static void Restart()
        {
        }
    }
}
