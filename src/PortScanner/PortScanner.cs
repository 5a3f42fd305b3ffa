/*
 * RunScan probes one IP address in a fixed order and sends every finding to the combined logger
 * delegate. Messages use level 0 for section headings, 1 for results and 2 for nested detail. It
 * logs the entry assembly version and two local detection checks, then optionally pings and stops
 * if the ping fails. One call checks every port, and the resulting open/closed map decides which
 * protocol probes run. HTTP and HTTPS results set local flags that turn on the later
 * virtualization and remote-access scans, and the completion callback runs in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TesterCore;
using TesterCore_SNMP_51;
using TesterCore_SSH;

/// <summary>
/// Scan results live only in locals of RunScan, so the logger and the two maps are the only state
/// that outlasts a call.
/// </summary>
internal sealed class PortScanner
{
	/// <summary>
	/// The level defaults to 0, so a call that passes only a message, such as the version line in
	/// RunScan, is logged as a heading.
	/// </summary>
	public delegate void LogHandler(string message, int level = 0);

	/// <summary>
	/// Multicast delegate built from the constructor's handlers; one invocation calls each of them
	/// in the order they were passed.
	/// </summary>
	private PortScanner.LogHandler logger;

	/// <summary>
	/// Ten key/value pairs passed unchanged to the SSH scan as its command set. RunScan never
	/// modifies this map, so every scan sends the same commands.
	/// </summary>
	private readonly Dictionary<string, string> sshCommands = new Dictionary<string, string>
	{
		{
			StringDecoder.fz(-2008734736),
			StringDecoder.fz(-2008734750)
		},
		{
			StringDecoder.fz(-2008734767),
			StringDecoder.fz(-2008734784)
		},
		{
			StringDecoder.fz(-2008734793),
			StringDecoder.fz(-2008734815)
		},
		{
			StringDecoder.fz(-2008734832),
			StringDecoder.fz(-2008734835)
		},
		{
			StringDecoder.fz(-2008734852),
			StringDecoder.fz(-2008734871)
		},
		{
			StringDecoder.fz(-2008734888),
			StringDecoder.fz(-2008734903)
		},
		{
			StringDecoder.fz(-2008734992),
			StringDecoder.fz(-2008734998)
		},
		{
			StringDecoder.fz(-2008735081),
			StringDecoder.fz(-2008735096)
		},
		{
			StringDecoder.fz(-2008735180),
			StringDecoder.fz(-2008735176)
		},
		{
			StringDecoder.fz(-2008735188),
			StringDecoder.fz(-2008735214)
		}
	};

	/// <summary>
	/// Ports probed on every scan, each with a display label. RunScan works on a copy of this
	/// map, so every scan on the same object starts with the same port set.
	/// </summary>
	private readonly Dictionary<int, string> portNames = new Dictionary<int, string>
	{
		{
			21,
			StringDecoder.fz(-2008735222)
		},
		{
			22,
			StringDecoder.fz(-2008735236)
		},
		{
			23,
			StringDecoder.fz(-2008735258)
		},
		{
			25,
			StringDecoder.fz(-2008735253)
		},
		{
			80,
			StringDecoder.fz(-2008735266)
		},
		{
			135,
			StringDecoder.fz(-2008735295)
		},
		{
			139,
			StringDecoder.fz(-2008735307)
		},
		{
			443,
			StringDecoder.fz(-2008735317)
		},
		{
			445,
			StringDecoder.fz(-2008735329)
		},
		{
			9100,
			StringDecoder.fz(-2008735359)
		},
		{
			16992,
			StringDecoder.fz(-2008735375)
		},
		{
			16993,
			StringDecoder.fz(-2008735391)
		}
	};

	/// <summary>
	/// params accepts any number of handlers, and each one is added to the same delegate with +=.
	/// </summary>
	public PortScanner(params PortScanner.LogHandler[] loggers)
	{
		foreach (PortScanner.LogHandler handler in loggers)
		{
			logger += handler;
		}
	}

	/// <summary>
	/// Results are reported only through the logger. cmdTimeout goes to most probes, and user and
	/// password go only to the SNMP scanner. largeSubnet and smallSubnet are used only by the
	/// virtualization, remote-access and SSH scans, and sipPort only by the SIP probe.
	/// </summary>
	public void RunScan(string ip, bool doPing, byte user, byte password, string snmpString, string snmpReadString, string snmpWriteString, List<string> snmpTrapStrings, string largeSubnet, string smallSubnet, int sshPort, int sipPort, int cmdTimeout, Action scanCompletedCallback)
	{
		// Both flags are set by reference in the detection calls below and read only at the end,
		// where either one being false adds a closing notice.
		bool serviceFound = false;
		bool versionFound = false;
		try
		{
			this.logger(StringDecoder.fz(-2008735406) + Assembly.GetEntryAssembly().GetName().Version);
			// Copying first means the SSH port swap below never changes portNames for later scans.
			Dictionary<int, string> scanPorts = new Dictionary<int, string>(this.portNames);
			// With sshPort 2222, key 22 is removed and 2222 gets the same label, so twelve ports
			// are still scanned. With sshPort 80, key 22 is removed and port 80's label is
			// overwritten with the SSH label, leaving eleven ports.
			if (sshPort != 22)
			{
				scanPorts.Remove(22);
				scanPorts[sshPort] = StringDecoder.fz(-2008735236);
			}
			this.logger(StringDecoder.fz(-2008735439), 0);
			this.logger(StringDecoder.fz(-2008735473) + ScanningMethods.detectLanswweperService(ref serviceFound), 1);
			this.logger(StringDecoder.fz(-2008735490) + ScanningMethods.detectLanswweperVersion(ref versionFound), 1);
			if (doPing)
			{
				this.logger(StringDecoder.fz(-2008735506) + ip, 0);
				ScanningMethods.Reply reply = ScanningMethods.pingTTL(ip, cmdTimeout);
				if (reply.PingSuccess)
				{
					this.logger(StringDecoder.fz(-2008735523), 1);
					this.logger(StringDecoder.fz(-2008735540) + reply.TTL, 1);
				}
				else
				{
					this.logger(StringDecoder.fz(-2008735568), 1);
				}
				// Returning here skips every later section, including SNMP, but the finally block
				// still logs the end message and invokes the callback.
				if (!reply.PingSuccess)
				{
					return;
				}
			}
			// The scanner is created only when snmpString is not blank, and a null scanner is what
			// skips the SNMP section further down.
			SnmpScanner snmpScanner = string.IsNullOrWhiteSpace(snmpString) ? null : new SnmpScanner(ip, user, password, snmpString, snmpReadString, snmpWriteString, cmdTimeout);
			this.logger(StringDecoder.fz(-2008735598), 0);
			// The direct lookups further down, such as portOpen[139], assume this map has an entry
			// for every requested port. A missing key throws, and the outer catch then ends the
			// scan.
			Dictionary<int, bool> portOpen = ScanningMethods.checkAllPorts(ip, scanPorts.Keys.ToArray<int>(), cmdTimeout);
			this.logger(StringDecoder.fz(-2008735627), 1);
			// The first loop lists open ports and the second lists closed ones. A port missing
			// from portOpen appears in neither list.
			foreach (KeyValuePair<int, string> port in scanPorts)
			{
				if (portOpen.ContainsKey(port.Key) && portOpen[port.Key])
				{
					this.logger(port.Key + StringDecoder.fz(-2008735641) + port.Value + StringDecoder.fz(-2008735640), 2);
				}
			}
			this.logger(StringDecoder.fz(-2008735664), 1);
			foreach (KeyValuePair<int, string> port in scanPorts)
			{
				if (portOpen.ContainsKey(port.Key) && !portOpen[port.Key])
				{
					this.logger(port.Key + StringDecoder.fz(-2008735641) + port.Value + StringDecoder.fz(-2008735640), 2);
				}
			}
			// A MAC lookup is attempted only when inSameSubnet accepts the address. The name
			// lookup that follows runs either way.
			if (ScanningMethods.inSameSubnet(ip))
			{
				this.logger(StringDecoder.fz(-2008735668), 0);
				string mac = ScanningMethods.scanMacAdress(ip);
				if (string.IsNullOrWhiteSpace(mac))
				{
					this.logger(StringDecoder.fz(-2008735687), 1);
				}
				else
				{
					this.logger(mac, 1);
				}
			}
			this.logger(StringDecoder.fz(-2008735725), 0);
			string dnsNameFromIP = ScanningMethods.GetDnsNameFromIP(ip);
			if (string.IsNullOrWhiteSpace(dnsNameFromIP))
			{
				this.logger(StringDecoder.fz(-2008735736), 1);
			}
			else
			{
				this.logger(dnsNameFromIP, 1);
			}
			// The NetBIOS name scan runs when either 139 or 445 is open. The probe after it runs
			// regardless of ports, and the direct probe runs only when 445 is open.
			if (portOpen[139] || portOpen[445])
			{
				this.logger(StringDecoder.fz(-2008733726), 0);
				Dictionary<string, string> netbios = ScanningMethods.scanNetbios(ip);
				if (netbios != null && netbios.Count > 0)
				{
					foreach (KeyValuePair<string, string> entry in netbios)
					{
						this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008733748), 1);
				}
			}
			this.logger(StringDecoder.fz(-2008733791), 0);
			Dictionary<string, string> netbiosProbe = ScanningMethods.NetbiosProbe(ip, cmdTimeout);
			if (netbiosProbe != null && netbiosProbe.Count > 0)
			{
				foreach (KeyValuePair<string, string> entry in netbiosProbe)
				{
					this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
				}
			}
			else
			{
				this.logger(StringDecoder.fz(-2008733748), 1);
			}
			if (portOpen[445])
			{
				this.logger(StringDecoder.fz(-2008733824), 0);
				Dictionary<string, string> netbiosDirect = ScanningMethods.NetbiosProbeDirect(ip, cmdTimeout);
				if (netbiosDirect != null && netbiosDirect.Count > 0)
				{
					foreach (KeyValuePair<string, string> entry in netbiosDirect)
					{
						this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008733748), 1);
				}
			}
			if (portOpen[21])
			{
				this.logger(StringDecoder.fz(-2008733849), 0);
				string ftpBanner = ScanningMethods.scanFtp(ip, cmdTimeout);
				if (string.IsNullOrWhiteSpace(ftpBanner))
				{
					this.logger(StringDecoder.fz(-2008733860), 1);
				}
				else
				{
					this.logger(ftpBanner, 1);
				}
			}
			this.logger(StringDecoder.fz(-2008733899), 0);
			// SIP is probed regardless of the port map, because sipPort is never added to
			// scanPorts. A multi-line value is logged as the key with its own suffix at level 1,
			// then the whole value at level 2, and a single-line value goes on one line with the
			// separator.
			Dictionary<string, string> sip = ScanningMethods.scanSip(ip, cmdTimeout, sipPort);
			if (sip != null && sip.Count > 0)
			{
				foreach (KeyValuePair<string, string> entry in sip)
				{
					if (entry.Value.Contains('\n'))
					{
						this.logger(entry.Key + StringDecoder.fz(-2008733918), 1);
						this.logger(entry.Value, 2);
					}
					else
					{
						this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
					}
				}
			}
			else
			{
				this.logger(StringDecoder.fz(-2008733910), 1);
			}
			if (portOpen[25])
			{
				this.logger(StringDecoder.fz(-2008733949), 0);
				string smtpBanner = ScanningMethods.scanSmtp(ip, cmdTimeout);
				if (string.IsNullOrWhiteSpace(smtpBanner))
				{
					this.logger(StringDecoder.fz(-2008733959), 1);
				}
				else
				{
					this.logger(smtpBanner, 1);
				}
			}
			// virtualizationFound enables the virtualization scan, virtualizationLogin is passed to it as
			// an extra option, and remoteAccessFound enables the remote-access scan. Both the HTTP and the
			// HTTPS sections can set them, and a later match never clears an earlier one.
			bool virtualizationFound = false;
			bool virtualizationLogin = false;
			bool remoteAccessFound = false;
			if (portOpen[80])
			{
				this.logger(StringDecoder.fz(-2008733997), 0);
				// The HTTP and HTTPS scans on 80 and 443 share the same fourth argument, while the
				// two management-port scans below each pass a different one.
				Dictionary<string, string> http = ScanningMethods.scanHttp(HttpProtocol.Http, ip, cmdTimeout, StringDecoder.fz(-2008734007));
				if (http != null && http.Count > 0)
				{
					foreach (KeyValuePair<string, string> entry in http)
					{
						if (entry.Value.Contains('\n'))
						{
							this.logger(entry.Key + StringDecoder.fz(-2008733918), 1);
							this.logger(entry.Value, 2);
						}
						else
						{
							this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
						}
						// The key is compared exactly here but lowercased in the next check. The
						// value is lowercased before the search.
						if (entry.Key == StringDecoder.fz(-2008734030) && entry.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734037)))
						{
							virtualizationFound = true;
						}
						if (entry.Key.ToLowerInvariant() == StringDecoder.fz(-2008734056))
						{
							// This else-if chain keeps the first matching pattern only; the
							// virtualizationLogin branch is checked first and outranks the others.
							if (entry.Value.Contains(StringDecoder.fz(-2008734068)))
							{
								virtualizationFound = true;
								virtualizationLogin = true;
								this.logger(StringDecoder.fz(-2008734089), 1);
							}
							else if (entry.Value.Contains(StringDecoder.fz(-2008734124)))
							{
								virtualizationFound = true;
								this.logger(StringDecoder.fz(-2008734119), 1);
							}
							else if (entry.Value.Contains(StringDecoder.fz(-2008734157)))
							{
								virtualizationFound = true;
								this.logger(StringDecoder.fz(-2008734169), 1);
							}
							else if (entry.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734184)))
							{
								remoteAccessFound = true;
							}
						}
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008734195), 1);
				}
			}
			// This section repeats the HTTP logic, so either port can set the flags, and a change
			// to one section has to be mirrored in the other.
			if (portOpen[443])
			{
				this.logger(StringDecoder.fz(-2008734233), 0);
				Dictionary<string, string> https = ScanningMethods.scanHttp(HttpProtocol.Https, ip, cmdTimeout, StringDecoder.fz(-2008734007));
				if (https != null && https.Count > 0)
				{
					foreach (KeyValuePair<string, string> entry in https)
					{
						if (entry.Value.Contains('\n'))
						{
							this.logger(entry.Key + StringDecoder.fz(-2008733918), 1);
							this.logger(entry.Value, 2);
						}
						else
						{
							this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
						}
						if (entry.Key == StringDecoder.fz(-2008734030) && entry.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734037)))
						{
							virtualizationFound = true;
						}
						if (entry.Key.ToLowerInvariant() == StringDecoder.fz(-2008734056))
						{
							if (entry.Value.Contains(StringDecoder.fz(-2008734068)))
							{
								virtualizationFound = true;
								virtualizationLogin = true;
								this.logger(StringDecoder.fz(-2008734089), 1);
							}
							else if (entry.Value.Contains(StringDecoder.fz(-2008734124)))
							{
								virtualizationFound = true;
								this.logger(StringDecoder.fz(-2008734119), 1);
							}
							else if (entry.Value.Contains(StringDecoder.fz(-2008734157)))
							{
								virtualizationFound = true;
								this.logger(StringDecoder.fz(-2008734169), 1);
							}
							else if (entry.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734184)))
							{
								remoteAccessFound = true;
							}
						}
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008734242), 1);
				}
			}
			// virtualizationFound is read here, so any setting made by the management-port sections
			// further down comes too late to trigger this scan.
			if (virtualizationFound)
			{
				this.logger(StringDecoder.fz(-2008734287), 0);
				// With this inner try, a failed virtualization scan logs its message and the scan
				// goes on. A failure outside it reaches the outer catch and skips everything that
				// remains.
				try
				{
					Dictionary<string, string> virtualization = ScanningMethods.scanVmware(ip, virtualizationLogin, largeSubnet, smallSubnet);
					if (virtualization != null && virtualization.Count > 0)
					{
						foreach (KeyValuePair<string, string> entry in virtualization)
						{
							this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
						}
					}
					else
					{
						this.logger(StringDecoder.fz(-2008734318), 1);
					}
				}
				catch (Exception ex)
				{
					this.logger(StringDecoder.fz(-2008734365) + ex.Message + StringDecoder.fz(-2008734423), 1);
				}
			}
			if (remoteAccessFound)
			{
				this.logger(StringDecoder.fz(-2008734447), 0);
				List<string> remoteAccess = ScanningMethods.ScanCitrix(ip, largeSubnet, smallSubnet);
				if (remoteAccess != null && remoteAccess.Count > 0)
				{
					foreach (string line in remoteAccess)
					{
						this.logger(line, 1);
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008734454), 1);
				}
			}
			// sshPort is always a key in scanPorts, either as the original 22 or as the
			// replacement added above, so this lookup uses a port that was requested.
			if (portOpen[sshPort])
			{
				this.logger(StringDecoder.fz(-2008734482), 0);
				// A null smallSubnet is replaced with an empty string, while largeSubnet is passed
				// as given.
				Dictionary<string, string> ssh = TesterCore_SSH.SshScanning.scanSsh(ip, this.sshCommands, largeSubnet, smallSubnet ?? string.Empty, sshPort, cmdTimeout, false);
				if (ssh == null || ssh.Count <= 0)
				{
					this.logger(StringDecoder.fz(-2008734501), 1);
				}
				else
				{
					foreach (KeyValuePair<string, string> entry in ssh)
					{
						this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
					}
				}
			}
			if (snmpScanner != null)
			{
				this.logger(StringDecoder.fz(-2008734534), 0);
				// General SNMP results are logged before the trap-string scan, and both use the
				// scanner built before the port check.
				List<string> snmpResult = snmpScanner.getSnmpResult();
				if (snmpResult != null && snmpResult.Count > 0)
				{
					foreach (string line in snmpResult)
					{
						this.logger(line, 1);
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008734576), 1);
				}
				// Trap strings are only scanned when the list is not null and ListChecks.HasContent accepts it.
				if (snmpTrapStrings != null && ListChecks.HasContent<string>(snmpTrapStrings))
				{
					this.logger(StringDecoder.fz(-2008734593), 0);
					Dictionary<string, string> traps = snmpScanner.scanSnmp(snmpTrapStrings);
					if (traps != null && traps.Count > 0)
					{
						foreach (KeyValuePair<string, string> entry in traps)
						{
							if (entry.Value.Contains('\n'))
							{
								this.logger(entry.Key + StringDecoder.fz(-2008733918), 1);
								this.logger(entry.Value, 2);
							}
							else
							{
								this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
							}
						}
					}
					else
					{
						this.logger(StringDecoder.fz(-2008734650), 1);
					}
				}
			}
			if (portOpen[16992])
			{
				this.logger(StringDecoder.fz(-2008734679), 0);
				// Results from this port are logged like the HTTP ones, but only the exact-key
				// check is applied, not the pattern chain.
				Dictionary<string, string> managementHttp = ScanningMethods.scanHttp(HttpProtocol.Http, ip, cmdTimeout, StringDecoder.fz(-2008734720));
				if (managementHttp != null && managementHttp.Count > 0)
				{
					foreach (KeyValuePair<string, string> entry in managementHttp)
					{
						if (entry.Value.Contains('\n'))
						{
							this.logger(entry.Key + StringDecoder.fz(-2008733918), 1);
							this.logger(entry.Value, 2);
						}
						else
						{
							this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
						}
						if (entry.Key == StringDecoder.fz(-2008734030) && entry.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734037)))
						{
							virtualizationFound = true;
						}
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008732684), 1);
				}
			}
			if (portOpen[16993])
			{
				this.logger(StringDecoder.fz(-2008732690), 0);
				Dictionary<string, string> managementHttps = ScanningMethods.scanHttp(HttpProtocol.Https, ip, cmdTimeout, StringDecoder.fz(-2008732734));
				if (managementHttps != null && managementHttps.Count > 0)
				{
					foreach (KeyValuePair<string, string> entry in managementHttps)
					{
						if (entry.Value.Contains('\n'))
						{
							this.logger(entry.Key + StringDecoder.fz(-2008733918), 1);
							this.logger(entry.Value, 2);
						}
						else
						{
							this.logger(entry.Key + StringDecoder.fz(-2008733733) + entry.Value, 1);
						}
						if (entry.Key == StringDecoder.fz(-2008734030) && entry.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734037)))
						{
							virtualizationFound = true;
						}
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008732746), 1);
				}
			}
			// RMCP has its own try, so any failure logs one fixed message, drops the exception
			// details and lets DNS-SD and UPnP still run.
			try
			{
				this.logger(StringDecoder.fz(-2008732778), 0);
				RMCPPingSample.PlatformData platformData = RmcpPing.GetPlatformData(ip);
				this.logger(string.Concat(new object[]
				{
					StringDecoder.fz(-2008732811),
					platformData.MajorVersion,
					StringDecoder.fz(-2008734423),
					platformData.MinorVersion,
					StringDecoder.fz(-2008732832),
					platformData.ProvisioningState
				}), 1);
			}
			catch (Exception)
			{
				this.logger(StringDecoder.fz(-2008732824), 1);
			}
			this.logger(StringDecoder.fz(-2008732852), 0);
			List<string> dnsSd = ScanningMethods.scanDnsSD(ip, cmdTimeout);
			// Unlike the dictionary results above, the DNS-SD and UPnP lists are used without a
			// null check, so these two calls are expected to return a list.
			if (dnsSd.Count > 0)
			{
				foreach (string line in dnsSd)
				{
					this.logger(line, 1);
				}
			}
			else
			{
				this.logger(StringDecoder.fz(-2008732892), 1);
			}
			this.logger(StringDecoder.fz(-2008732899), 0);
			List<string> upnp = ScanningMethods.scanUpnp(ip, cmdTimeout);
			if (upnp.Count > 0)
			{
				foreach (string line in upnp)
				{
					this.logger(line, 1);
				}
			}
			else
			{
				this.logger(StringDecoder.fz(-2008732917), 1);
			}
			// This notice follows a blank line. It is only reached when the scan gets this far, so
			// an early ping return or an exception skips it.
			if (!serviceFound || !versionFound)
			{
				this.logger(string.Empty, 0);
				this.logger(StringDecoder.fz(-2008732958), 0);
			}
		}
		catch (Exception ex)
		{
			// Only the exception message is logged, and every section after the failing one is
			// skipped.
			this.logger(StringDecoder.fz(-2008733001) + ex.Message, 0);
		}
		finally
		{
			// finally runs on normal completion, on the early ping return and after a caught
			// exception, so the callback is invoked exactly once per RunScan call.
			this.logger(StringDecoder.fz(-2008733019), 0);
			scanCompletedCallback();
		}
	}
}
