/*
 * Command-line front end of a port scan. Run requires the address first and reads the options
 * after it into typed values with defaults. It resolves a host name to its first IPv4 address and
 * hands everything to PortScanner.RunScan. Any parse or lookup error prints the message and the
 * usage line, and nothing is scanned. The scan logs through a callback that indents each message
 * by two spaces per level. Run then blocks on an event until RunScan's completion callback sets
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// The tool's entry: reads the command line and runs one scan with a console logger.
/// </summary>
internal static class CommandLine
{
	private const string Usage = "usage: PortScanner.exe <address> [-noping] [-timeout ms] [-sshport n] [-sipport n] [-snmp community] [-snmpread community] [-snmpwrite community] [-trap community]... [-user n] [-password n] [-largesubnet text] [-smallsubnet text]";

	/// <summary>
	/// args: the address (IP or name), then options named after RunScan's parameters. Returns when the
	/// scan's completion callback has run; a missing or unresolvable address is reported and nothing is
	/// scanned.
	/// </summary>
	public static void Run(string[] args)
	{
		// The address must be the first argument. With no arguments, or with an option in that
		// place, only the usage is printed.
		if (args.Length == 0 || args[0].StartsWith("-"))
		{
			Console.WriteLine(Usage);
			return;
		}
		bool doPing = true;
		byte user = 0, password = 0;
		string snmp = null, snmpRead = null, snmpWrite = null, largeSubnet = null, smallSubnet = null;
		List<string> traps = new List<string>();
		int sshPort = 22, sipPort = 5060, timeout = 2000;
		string ip;
		try
		{
			for (int i = 1; i < args.Length; i++)
			{
				string option = args[i].ToLowerInvariant();
				if (option == "-noping")
				{
					doPing = false;
					continue;
				}
				// Every option except -noping takes the next argument as its value. For example, a
				// final "-timeout" gives "-timeout needs a value".
				if (i + 1 >= args.Length)
				{
					throw new ArgumentException(args[i] + " needs a value");
				}
				string value = args[++i];
				switch (option)
				{
					case "-timeout": timeout = int.Parse(value); break;
					case "-sshport": sshPort = int.Parse(value); break;
					case "-sipport": sipPort = int.Parse(value); break;
					case "-snmp": snmp = value; break;
					case "-snmpread": snmpRead = value; break;
					case "-snmpwrite": snmpWrite = value; break;
					// -trap may repeat, and each value is appended in order.
					case "-trap": traps.Add(value); break;
					case "-user": user = byte.Parse(value); break;
					case "-password": password = byte.Parse(value); break;
					case "-largesubnet": largeSubnet = value; break;
					case "-smallsubnet": smallSubnet = value; break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
			IPAddress address;
			if (!IPAddress.TryParse(args[0], out address))
			{
				// A name goes through DNS and the first IPv4 address is kept. If there is none,
				// First throws, and the catch below reports it.
				address = Dns.GetHostAddresses(args[0]).First(a => a.AddressFamily == AddressFamily.InterNetwork);
			}
			ip = address.ToString();
		}
		catch (Exception ex)
		{
			Console.WriteLine(args[0] + ": " + ex.Message);
			Console.WriteLine(Usage);
			return;
		}
		using (ManualResetEvent done = new ManualResetEvent(false))
		{
			PortScanner scanner = new PortScanner((message, level) => Console.WriteLine(new string(' ', 2 * level) + message));
			scanner.RunScan(ip, doPing, user, password, snmp, snmpRead, snmpWrite, traps, largeSubnet, smallSubnet, sshPort, sipPort, timeout, () => done.Set());
			done.WaitOne();
		}
	}
}
