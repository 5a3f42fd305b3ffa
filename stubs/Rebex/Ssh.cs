// Stand-in for Rebex.Net.Ssh (Rebex is paid and not served): connects, logs in and runs commands
// through SSH.NET's SshClient. Only the members that the scanning library and its tests call.
using System;
using Renci.SshNet;

namespace Rebex.Net
{
    public class Ssh : IDisposable
    {
        private string _serverName;
        private int _port = 22;
        private SshClient _client;

        public SshSettings Settings { get; } = new SshSettings();

        public void Connect(string serverName, int port = 22)
        {
            _serverName = serverName;
            _port = port;
        }

        public void Login(string userName, string password)
        {
            _client = new SshClient(_serverName, _port, userName, password);
            _client.Connect();
        }

        /// <summary>
        /// Runs the command with its input at end of file (SSH.NET's command channel offers no input
        /// to close) and returns what it printed: standard output, then error output.
        /// </summary>
        public string RunCommand(string command)
        {
            using (var cmd = _client.RunCommand("exec < /dev/null; " + command))
            {
                return cmd.Result + cmd.Error;
            }
        }

        public void Disconnect()
        {
            _client?.Disconnect();
        }

        public void Dispose()
        {
            _client?.Dispose();
        }
    }

    public class SshSettings
    {
        public SshParameters SshParameters { get; } = new SshParameters();
    }

    /// <summary>
    /// Algorithm choices; SSH.NET offers every algorithm it has, which is what Any asks for.
    /// </summary>
    public class SshParameters
    {
        public SshEncryptionAlgorithm EncryptionAlgorithms { get; set; } = SshEncryptionAlgorithm.Any;
        public SshKeyExchangeAlgorithm KeyExchangeAlgorithms { get; set; } = SshKeyExchangeAlgorithm.Any;
    }

    [Flags]
    public enum SshEncryptionAlgorithm
    {
        Any = -1
    }

    [Flags]
    public enum SshKeyExchangeAlgorithm
    {
        Any = -1
    }
}
