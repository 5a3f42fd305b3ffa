using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Tests.Agent
{
    /// <summary>
    /// Starts the agent as the README does (mono-service -d:&lt;install dir&gt; SolroZo.exe) against
    /// the stand-in scanning server (stubs/EchoServer), each in its own temporary folder.
    /// </summary>
    public class AgentTests : IDisposable
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        readonly string _dir = Path.Combine(Path.GetTempPath(), "agenttest-" + Guid.NewGuid().ToString("N"));
        readonly int _port = FreePort();
        readonly Process _server;

        public AgentTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "srv/data"));
            File.Copy(Path.Combine(Root, "stubs/EchoServer/data/config.xml"), Path.Combine(_dir, "srv/data/config.xml"));
            _server = Start("python3", $"\"{Root}/stubs/EchoServer/echo_server.py\" --dir \"{_dir}/srv\" --port {_port}", _dir);
            for (int i = 0; i < 100 && !Answers(_port); i++) Thread.Sleep(200);
            // The agent's process trusts the stand-in's certificate through its own Mono store.
            Start("cert-sync", $"--user \"{_dir}/srv/cert.pem\"", _dir).WaitForExit(60000);
        }

        [Fact]
        public void AgentScansThisMachineAndTheStandInKeepsTheScan()
        {
            var log = RunAgent("Enabled", _port, "Scan sent.");

            // The stand-in's .xml reads as XML, as its declaration says.
            var xml = XDocument.Load(Directory.GetFiles(Path.Combine(_dir, "srv/scans"), "*.xml").Single()).ToString();
            Assert.Contains(">" + Environment.MachineName + "<", xml);
            var os = File.ReadAllLines("/etc/os-release").First(x => x.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
            Assert.Contains(os, xml);
            Assert.Matches(new Regex("LinuxSoftware>.*?Name>(bash|dpkg)</", RegexOptions.Singleline), xml);
            Assert.DoesNotContain("ERROR", log);
        }

        [Fact]
        public void DisabledAssetSendsNoScan()
        {
            RunAgent("Disabled", _port, "is Disabled: no scan is sent.");

            Assert.False(Directory.Exists(Path.Combine(_dir, "srv/scans")));
        }

        [Fact]
        public void WithoutServerTheAgentLogsTheCommunicationErrorAndGoesOn()
        {
            // Each try falls back to the server's host on port 8421.
            var log = RunAgent("Enabled", FreePort(), "Could not create communication channel", pid =>
            {
                var alive = Start("kill", "-0 " + pid, _dir);
                alive.WaitForExit(10000);
                Assert.Equal(0, alive.ExitCode);
            });
            Assert.Contains("https://localhost:8421/EchoInternalService.svc", log);
            Assert.DoesNotContain(":8421:", log);
        }

        [Fact]
        public void IniValueHoldingAnEqualsSignIsKept()
        {
            var line = "OverrideRelayUrl=https://localhost/EchoService.svc?v=1";
            var ini = Path.Combine(_dir, "agent/DalteLor.ini");
            RunAgent("Enabled", _port, "Scan sent.", pid =>
            {
                // The ini is saved after the pass, with the status that the given file lacks.
                for (int i = 0; i < 100 && !File.ReadAllText(ini).Contains("status="); i++) Thread.Sleep(200);
            }, $"[default]\nserver=localhost\nport={_port}\nenabled=yes\n{line}\nsudo=root\nsudopass=\n");
            Assert.Contains(line, File.ReadAllText(ini));
            Assert.Contains("sudo=root", File.ReadAllText(ini));
        }

        [Fact]
        public void ScanTaskEndingOnAnErrorIsLogged()
        {
            // Keys before any section header make reading and saving the ini throw.
            RunAgent("Enabled", _port, "The scan task stopped because of an unexpected exception", null,
                $"server=localhost\nport={_port}\nenabled=yes\n");
        }

        /// <summary>
        /// Installs the agent in the temporary folder with its ini pointed at the port, starts it,
        /// waits for the line in its log, then runs the check while it still runs and stops it as
        /// the README does.
        /// </summary>
        string RunAgent(string assetStatus, int port, string awaited, Action<string> whileRunning = null, string ini = null)
        {
            File.WriteAllText(Path.Combine(_dir, "srv/data/assetstatus.txt"), assetStatus);
            var install = Path.Combine(_dir, "agent");
            Directory.CreateDirectory(install);
            // What an agent started in the build folder left there (its log, its group config) stays.
            foreach (var file in Directory.GetFiles(Path.Combine(Root, "build/SolroZo/bin/Debug/net48"))
                         .Where(x => !Path.GetFileName(x).StartsWith("SolroZo.log") && !x.EndsWith("DalteLorConfig.txt")))
                File.Copy(file, Path.Combine(install, Path.GetFileName(file)), true);
            File.WriteAllText(Path.Combine(install, "DalteLor.ini"), ini ?? $"[default]\nserver=localhost\nport={port}\nenabled=yes\n");
            var lockFile = Path.Combine(_dir, "agent.lock");
            Start("mono-service", $"-d:\"{install}\" -l:\"{lockFile}\" SolroZo.exe", install).WaitForExit(30000);
            var logFile = Path.Combine(install, "SolroZo.log");
            string log = "";
            for (int i = 0; i < 600 && !log.Contains(awaited); i++, Thread.Sleep(200))
                log = File.Exists(logFile) ? ReadShared(logFile) : "";
            var pid = File.ReadAllText(lockFile).Trim();
            try
            {
                Assert.Contains(awaited, log);
                whileRunning?.Invoke(pid);
            }
            finally
            {
                Start("kill", pid, _dir).WaitForExit(10000);
                for (int i = 0; i < 100 && Directory.Exists("/proc/" + pid); i++) Thread.Sleep(200);
            }
            Assert.False(Directory.Exists("/proc/" + pid), "the agent did not stop");
            return log;
        }

        Process Start(string file, string args, string dir)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = dir,
                RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["HOME"] = Path.Combine(_dir, "home");
            var p = Process.Start(info);
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        static string ReadShared(string path)
        {
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        static bool Answers(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!_server.HasExited) _server.Kill();
            Directory.Delete(_dir, true);
        }
    }
}
