using System;

namespace Ralvorix.Service.Utilities.DataSource
{
    /// <summary>
    /// Source of command output for the Linux and Mac scans: a subclass runs one command and returns
    /// what it printed; this base adds sudo when asked.
    /// </summary>
    public abstract class DataSource
    {
        protected DataSource(String sudoPass, String username, String serverName)
        {
            Sudo = sudoPass;
            UserName = username;
            ServerName = serverName;
        }

        /// <summary> The sudo password; empty when none was given. </summary>
        public String Sudo { get; }

        public String UserName { get; }

        public String ServerName { get; }

        /// <summary>
        /// Runs the command, through sudo when useSudo is set: with the password on sudo's input when
        /// one is set, else non-interactively, so sudo's own message comes back instead of a prompt.
        /// </summary>
        public String RunCommand(String command, Boolean useSudo)
        {
            if (useSudo)
            {
                command = String.IsNullOrEmpty(Sudo)
                    ? "sudo -n " + command
                    : "echo '" + Sudo.Replace("'", "'\\''") + "' | sudo -S -p '' " + command;
            }
            return ExecuteCommand(command);
        }

        /// <summary>
        /// Runs the command and returns its output (standard output, then error output).
        /// </summary>
        protected abstract String ExecuteCommand(String command);
    }
}
