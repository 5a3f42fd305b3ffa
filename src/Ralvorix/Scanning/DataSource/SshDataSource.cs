/*
 * Wraps an injected Rebex Ssh session as a data source, so base-class command execution runs on
 * the remote server.
 */
using System;
using Rebex.Net;

namespace Ralvorix.Scanning.DataSource
{
    public class SshDataSource : Service.Utilities.DataSource.DataSource
    {
        private readonly Ssh _ssh;

        public SshDataSource(String sudoPass, String username, String serverName, Ssh ssh) : base(sudoPass, username, serverName)
        {
            _ssh = ssh;
        }

        protected override String ExecuteCommand(String command)
        {
            // Sends the command through the shared session and returns the string it gives back,
            // unchanged.
            var response = _ssh.RunCommand(command);
            return response;
        }
    }
}
