using System;
using System.Diagnostics;

namespace Ralvorix.Scanning.DataSource
{
    /// <summary>
    /// Supplies the base data source with command output by running each command on this machine
    /// through /bin/sh -c; the agent scans its own machine with it.
    /// </summary>
    public class LocalDataSource : Service.Utilities.DataSource.DataSource
    {
        public LocalDataSource(String sudoPass = null) : base(sudoPass, Environment.UserName, Environment.MachineName)
        {
        }

        protected override String ExecuteCommand(String command)
        {
            // Mono splits Arguments the way a shell does, so the command goes in single quotes.
            var info = new ProcessStartInfo("/bin/sh", "-c '" + command.Replace("'", "'\\''") + "'")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true
            };
            using (var process = Process.Start(info))
            {
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }
    }
}
