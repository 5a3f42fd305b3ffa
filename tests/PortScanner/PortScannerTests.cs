/*
 * Runs the built PortScanner.exe under mono as a child process and checks its standard output. One
 * test probes loopback while port 9100 is held open by a listener; the other passes a name under
 * the reserved .invalid domain. Section labels are matched as the literal tokens held in the
 * constants, and most checks compare where those tokens sit in the output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests.PortScanner
{
	/// <summary>
	/// Runs the prober as the README starts it: mono PortScanner.exe &lt;address&gt; [options]. Its labels are
	/// hidden strings, shown as "#&lt;number&gt;" by the stand-in; the tests find the sections by those tokens.
	/// </summary>
	public class PortScannerTests
	{
		private const string OpenPorts = "#-2008735627", ClosedPorts = "#-2008735664", PortLabel = "#-2008735641";

		private const string PingAnswered = "#-2008735523", SshHeading = "#-2008734482", SnmpHeading = "#-2008734534", ScanEnd = "#-2008733019";

		private static string Run(string arguments, out int exitCode)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PortScanner.exe");
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true };
			using (Process process = Process.Start(start))
			{
				// Reading standard output to its end before waiting keeps the child from blocking
				// on a full pipe; the wait then allows two minutes.
				string output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(120000));
				exitCode = process.ExitCode;
				return output;
			}
		}

		private static bool Listening(int port)
		{
			using (TcpClient tcp = new TcpClient())
			{
				try
				{
					tcp.Connect(IPAddress.Loopback, port);
					return true;
				}
				catch (SocketException)
				{
					return false;
				}
			}
		}

		[Fact]
		public void ProbesLoopback()
		{
			// Whether an sshd answers on port 22 decides whether an SSH section and banner are
			// expected in the output.
			bool sshd = Listening(22);
			// Holding 9100 open gives one port that must be reported open, whatever else runs on
			// the machine.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 9100);
			listener.Start();
			try
			{
				string output = Run("127.0.0.1 -snmp public -timeout 1000", out int exitCode);
				Assert.Equal(0, exitCode);
				Assert.Contains(PingAnswered, output);
				int open = output.IndexOf(OpenPorts), closed = output.IndexOf(ClosedPorts);
				int port9100 = output.IndexOf("9100" + PortLabel), port23 = output.IndexOf("23" + PortLabel);
				// Port 9100 must fall between the open and closed headings, and port 23 after the
				// closed heading.
				Assert.True(open < port9100 && port9100 < closed, output);
				Assert.True(closed < port23, output);
				Assert.Equal(sshd, output.Contains(SshHeading));
				Assert.Equal(sshd, output.Contains("SSH-2.0-"));
				Assert.Contains(SnmpHeading, output);
				// The scan-end token must be the last thing printed, once trailing whitespace is
				// trimmed.
				Assert.EndsWith(ScanEnd, output.TrimEnd());
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void UnresolvableNameIsReported()
		{
			string output = Run("no-such-host.invalid", out int exitCode);
			Assert.Equal(0, exitCode);
			// An unresolvable name still exits with code 0; the message begins with the name, and
			// no scan follows.
			Assert.StartsWith("no-such-host.invalid: ", output);
			Assert.DoesNotContain(ScanEnd, output);
		}
	}
}
