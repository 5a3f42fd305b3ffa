using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TesterCore;
using TesterCore_SNMP_51;
using TesterCore_SSH;

/// <summary>
/// Probes one address in a fixed order and writes each finding through the logger, with level 0 for
/// section headings, 1 for findings and 2 for nested detail.
/// </summary>
internal sealed class PortScanner
{
	/// <summary>
	/// The level is an indentation depth for the output, not a severity.
	/// </summary>
	public delegate void LogHandler(string message, int level = 0);

	private PortScanner.LogHandler logger;

	/// <summary>
	/// Pairs of SSH command entries passed unchanged to the SSH scanner on every run.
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
	/// Every handler is combined into one multicast delegate, so each message goes to all loggers
	/// in order. If no handlers are given, logger stays null and the first log call in RunScan
	/// throws.
	/// </summary>
	public PortScanner(params PortScanner.LogHandler[] loggers)
	{
		foreach (PortScanner.LogHandler handler in loggers)
		{
			logger += handler;
		}
	}

	/// <summary>
	/// Runs the whole probe on the calling thread. scanCompletedCallback is always invoked in the
	/// finally block, also after an early return on a failed ping or after an exception.
	/// </summary>
	public void RunScan(string ip, bool doPing, byte user, byte password, string snmpString, string snmpReadString, string snmpWriteString, List<string> snmpTrapStrings, string largeSubnet, string smallSubnet, int sshPort, int sipPort, int cmdTimeout, Action scanCompletedCallback)
	{
		// These flags are filled by the service and version checks and read at the end to decide
		// whether a closing notice is added.
		bool serviceFound = false;
		bool versionFound = false;
		try
		{
			this.logger(StringDecoder.fz(-2008735406) + Assembly.GetEntryAssembly().GetName().Version);
			// When a custom SSH port is used, the default entry is removed and the same label is
			// stored under sshPort, so port 22 is not probed and the open/closed lists show the
			// SSH name against the custom port. This runs before checkAllPorts so the new key is
			// included in the probe.
			Dictionary<int, string> scanPorts = new Dictionary<int, string>(this.portNames);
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
				// A device that does not answer the ping ends the scan here; the finally block
				// still logs the end and calls the callback. With doPing false every probe is
				// tried whatever the device state.
				if (!reply.PingSuccess)
				{
					return;
				}
			}
			// An SNMP scanner is only built when snmpString has content; null later skips both
			// SNMP sections.
			SnmpScanner snmpScanner = string.IsNullOrWhiteSpace(snmpString) ? null : new SnmpScanner(ip, user, password, snmpString, snmpReadString, snmpWriteString, cmdTimeout);
			this.logger(StringDecoder.fz(-2008735598), 0);
			Dictionary<int, bool> portOpen = ScanningMethods.checkAllPorts(ip, scanPorts.Keys.ToArray<int>(), cmdTimeout);
			this.logger(StringDecoder.fz(-2008735627), 1);
			foreach (KeyValuePair<int, string> port in scanPorts)
			{
				// The ContainsKey check keeps a port that has no result out of both the open and
				// the closed lists.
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
			// MAC lookup is only tried when the target shares a subnet with this machine.
			if (ScanningMethods.inSameSubnet(ip))
			{
				this.logger(StringDecoder.fz(-2008735668), 0);
				string text = ScanningMethods.scanMacAdress(ip);
				if (string.IsNullOrWhiteSpace(text))
				{
					this.logger(StringDecoder.fz(-2008735687), 1);
				}
				else
				{
					this.logger(text, 1);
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
			// Indexing the port result map directly assumes checkAllPorts returns an entry for
			// every key it was given; a missing port here would throw and end the scan through the
			// outer catch.
			if (portOpen[139] || portOpen[445])
			{
				this.logger(StringDecoder.fz(-2008733726), 0);
				Dictionary<string, string> dictionary2 = ScanningMethods.scanNetbios(ip);
				if (dictionary2 != null && dictionary2.Count > 0)
				{
					foreach (KeyValuePair<string, string> keyValuePair3 in dictionary2)
					{
						this.logger(keyValuePair3.Key + StringDecoder.fz(-2008733733) + keyValuePair3.Value, 1);
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008733748), 1);
				}
			}
			this.logger(StringDecoder.fz(-2008733791), 0);
			// This probe runs whatever the port results are, unlike the name scan above, which
			// needs 139 or 445.
			Dictionary<string, string> dictionary3 = ScanningMethods.NetbiosProbe(ip, cmdTimeout);
			if (dictionary3 != null && dictionary3.Count > 0)
			{
				foreach (KeyValuePair<string, string> keyValuePair4 in dictionary3)
				{
					this.logger(keyValuePair4.Key + StringDecoder.fz(-2008733733) + keyValuePair4.Value, 1);
				}
			}
			else
			{
				this.logger(StringDecoder.fz(-2008733748), 1);
			}
			if (portOpen[445])
			{
				this.logger(StringDecoder.fz(-2008733824), 0);
				Dictionary<string, string> dictionary4 = ScanningMethods.NetbiosProbeDirect(ip, cmdTimeout);
				if (dictionary4 != null && dictionary4.Count > 0)
				{
					foreach (KeyValuePair<string, string> keyValuePair5 in dictionary4)
					{
						this.logger(keyValuePair5.Key + StringDecoder.fz(-2008733733) + keyValuePair5.Value, 1);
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
				string text2 = ScanningMethods.scanFtp(ip, cmdTimeout);
				if (string.IsNullOrWhiteSpace(text2))
				{
					this.logger(StringDecoder.fz(-2008733860), 1);
				}
				else
				{
					this.logger(text2, 1);
				}
			}
			this.logger(StringDecoder.fz(-2008733899), 0);
			Dictionary<string, string> dictionary5 = ScanningMethods.scanSip(ip, cmdTimeout, sipPort);
			if (dictionary5 != null && dictionary5.Count > 0)
			{
				foreach (KeyValuePair<string, string> keyValuePair6 in dictionary5)
				{
					// Multi-line values are logged as a key line followed by the value one level
					// deeper, so a single-line layout is not broken.
					if (keyValuePair6.Value.Contains('\n'))
					{
						this.logger(keyValuePair6.Key + StringDecoder.fz(-2008733918), 1);
						this.logger(keyValuePair6.Value, 2);
					}
					else
					{
						this.logger(keyValuePair6.Key + StringDecoder.fz(-2008733733) + keyValuePair6.Value, 1);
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
				string text3 = ScanningMethods.scanSmtp(ip, cmdTimeout);
				if (string.IsNullOrWhiteSpace(text3))
				{
					this.logger(StringDecoder.fz(-2008733959), 1);
				}
				else
				{
					this.logger(text3, 1);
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
				Dictionary<string, string> dictionary6 = ScanningMethods.scanHttp(HttpProtocol.Http, ip, cmdTimeout, StringDecoder.fz(-2008734007));
				if (dictionary6 != null && dictionary6.Count > 0)
				{
					foreach (KeyValuePair<string, string> keyValuePair7 in dictionary6)
					{
						if (keyValuePair7.Value.Contains('\n'))
						{
							this.logger(keyValuePair7.Key + StringDecoder.fz(-2008733918), 1);
							this.logger(keyValuePair7.Value, 2);
						}
						else
						{
							this.logger(keyValuePair7.Key + StringDecoder.fz(-2008733733) + keyValuePair7.Value, 1);
						}
						// The header key is compared case-sensitively, while the other key below
						// is lowercased first, so the two tests behave differently for keys whose
						// case differs.
						if (keyValuePair7.Key == StringDecoder.fz(-2008734030) && keyValuePair7.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734037)))
						{
							virtualizationFound = true;
						}
						if (keyValuePair7.Key.ToLowerInvariant() == StringDecoder.fz(-2008734056))
						{
							// This else-if chain keeps the first matching pattern only; the
							// virtualizationLogin branch is checked first and outranks the others.
							if (keyValuePair7.Value.Contains(StringDecoder.fz(-2008734068)))
							{
								virtualizationFound = true;
								virtualizationLogin = true;
								this.logger(StringDecoder.fz(-2008734089), 1);
							}
							else if (keyValuePair7.Value.Contains(StringDecoder.fz(-2008734124)))
							{
								virtualizationFound = true;
								this.logger(StringDecoder.fz(-2008734119), 1);
							}
							else if (keyValuePair7.Value.Contains(StringDecoder.fz(-2008734157)))
							{
								virtualizationFound = true;
								this.logger(StringDecoder.fz(-2008734169), 1);
							}
							else if (keyValuePair7.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734184)))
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
			if (portOpen[443])
			{
				this.logger(StringDecoder.fz(-2008734233), 0);
				Dictionary<string, string> dictionary7 = ScanningMethods.scanHttp(HttpProtocol.Https, ip, cmdTimeout, StringDecoder.fz(-2008734007));
				if (dictionary7 != null && dictionary7.Count > 0)
				{
					foreach (KeyValuePair<string, string> keyValuePair8 in dictionary7)
					{
						if (keyValuePair8.Value.Contains('\n'))
						{
							this.logger(keyValuePair8.Key + StringDecoder.fz(-2008733918), 1);
							this.logger(keyValuePair8.Value, 2);
						}
						else
						{
							this.logger(keyValuePair8.Key + StringDecoder.fz(-2008733733) + keyValuePair8.Value, 1);
						}
						if (keyValuePair8.Key == StringDecoder.fz(-2008734030) && keyValuePair8.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734037)))
						{
							virtualizationFound = true;
						}
						if (keyValuePair8.Key.ToLowerInvariant() == StringDecoder.fz(-2008734056))
						{
							if (keyValuePair8.Value.Contains(StringDecoder.fz(-2008734068)))
							{
								virtualizationFound = true;
								virtualizationLogin = true;
								this.logger(StringDecoder.fz(-2008734089), 1);
							}
							else if (keyValuePair8.Value.Contains(StringDecoder.fz(-2008734124)))
							{
								virtualizationFound = true;
								this.logger(StringDecoder.fz(-2008734119), 1);
							}
							else if (keyValuePair8.Value.Contains(StringDecoder.fz(-2008734157)))
							{
								virtualizationFound = true;
								this.logger(StringDecoder.fz(-2008734169), 1);
							}
							else if (keyValuePair8.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734184)))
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
				// Its own try/catch lets a virtualization failure be logged as a finding while the
				// remaining probes continue.
				try
				{
					Dictionary<string, string> dictionary8 = ScanningMethods.scanVmware(ip, virtualizationLogin, largeSubnet, smallSubnet);
					if (dictionary8 != null && dictionary8.Count > 0)
					{
						foreach (KeyValuePair<string, string> keyValuePair9 in dictionary8)
						{
							this.logger(keyValuePair9.Key + StringDecoder.fz(-2008733733) + keyValuePair9.Value, 1);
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
				List<string> list = ScanningMethods.ScanCitrix(ip, largeSubnet, smallSubnet);
				if (list != null && list.Count > 0)
				{
					foreach (string text4 in list)
					{
						this.logger(text4, 1);
					}
				}
				else
				{
					this.logger(StringDecoder.fz(-2008734454), 1);
				}
			}
			// This lookup works for a non-standard SSH port only because RunScan moved the SSH
			// entry to sshPort before checkAllPorts was called, so that key was probed.
			if (portOpen[sshPort])
			{
				this.logger(StringDecoder.fz(-2008734482), 0);
				// A null smallSubnet is passed as an empty string, while largeSubnet is passed as
				// given.
				Dictionary<string, string> dictionary9 = TesterCore_SSH.SshScanning.scanSsh(ip, this.sshCommands, largeSubnet, smallSubnet ?? string.Empty, sshPort, cmdTimeout, false);
				if (dictionary9 == null || dictionary9.Count <= 0)
				{
					this.logger(StringDecoder.fz(-2008734501), 1);
				}
				else
				{
					foreach (KeyValuePair<string, string> keyValuePair10 in dictionary9)
					{
						this.logger(keyValuePair10.Key + StringDecoder.fz(-2008733733) + keyValuePair10.Value, 1);
					}
				}
			}
			if (snmpScanner != null)
			{
				this.logger(StringDecoder.fz(-2008734534), 0);
				List<string> list2 = snmpScanner.getSnmpResult();
				if (list2 != null && list2.Count > 0)
				{
					foreach (string text5 in list2)
					{
						this.logger(text5, 1);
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
					Dictionary<string, string> dictionary10 = snmpScanner.scanSnmp(snmpTrapStrings);
					if (dictionary10 != null && dictionary10.Count > 0)
					{
						foreach (KeyValuePair<string, string> keyValuePair11 in dictionary10)
						{
							if (keyValuePair11.Value.Contains('\n'))
							{
								this.logger(keyValuePair11.Key + StringDecoder.fz(-2008733918), 1);
								this.logger(keyValuePair11.Value, 2);
							}
							else
							{
								this.logger(keyValuePair11.Key + StringDecoder.fz(-2008733733) + keyValuePair11.Value, 1);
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
				Dictionary<string, string> dictionary11 = ScanningMethods.scanHttp(HttpProtocol.Http, ip, cmdTimeout, StringDecoder.fz(-2008734720));
				if (dictionary11 != null && dictionary11.Count > 0)
				{
					foreach (KeyValuePair<string, string> keyValuePair12 in dictionary11)
					{
						if (keyValuePair12.Value.Contains('\n'))
						{
							this.logger(keyValuePair12.Key + StringDecoder.fz(-2008733918), 1);
							this.logger(keyValuePair12.Value, 2);
						}
						else
						{
							this.logger(keyValuePair12.Key + StringDecoder.fz(-2008733733) + keyValuePair12.Value, 1);
						}
						if (keyValuePair12.Key == StringDecoder.fz(-2008734030) && keyValuePair12.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734037)))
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
				Dictionary<string, string> dictionary12 = ScanningMethods.scanHttp(HttpProtocol.Https, ip, cmdTimeout, StringDecoder.fz(-2008732734));
				if (dictionary12 != null && dictionary12.Count > 0)
				{
					foreach (KeyValuePair<string, string> keyValuePair13 in dictionary12)
					{
						if (keyValuePair13.Value.Contains('\n'))
						{
							this.logger(keyValuePair13.Key + StringDecoder.fz(-2008733918), 1);
							this.logger(keyValuePair13.Value, 2);
						}
						else
						{
							this.logger(keyValuePair13.Key + StringDecoder.fz(-2008733733) + keyValuePair13.Value, 1);
						}
						if (keyValuePair13.Key == StringDecoder.fz(-2008734030) && keyValuePair13.Value.ToLowerInvariant().Contains(StringDecoder.fz(-2008734037)))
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
			// Failure of the management ping is caught and logged as a single line, so a device
			// that does not answer does not end the scan.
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
			List<string> list3 = ScanningMethods.scanDnsSD(ip, cmdTimeout);
			// Count is read without a null check, so scanDnsSD and scanUpnp must return a list and
			// not null.
			if (list3.Count > 0)
			{
				foreach (string text6 in list3)
				{
					this.logger(text6, 1);
				}
			}
			else
			{
				this.logger(StringDecoder.fz(-2008732892), 1);
			}
			this.logger(StringDecoder.fz(-2008732899), 0);
			List<string> list4 = ScanningMethods.scanUpnp(ip, cmdTimeout);
			if (list4.Count > 0)
			{
				foreach (string text7 in list4)
				{
					this.logger(text7, 1);
				}
			}
			else
			{
				this.logger(StringDecoder.fz(-2008732917), 1);
			}
			// The closing notice is added when either the service check or the version check
			// earlier in the scan set its flag to false.
			if (!serviceFound || !versionFound)
			{
				this.logger(string.Empty, 0);
				this.logger(StringDecoder.fz(-2008732958), 0);
			}
		}
		catch (Exception ex2)
		{
			// Any uncaught failure stops the remaining probes; only its message is logged, at
			// heading level.
			this.logger(StringDecoder.fz(-2008733001) + ex2.Message, 0);
		}
		finally
		{
			this.logger(StringDecoder.fz(-2008733019), 0);
			scanCompletedCallback();
		}
	}
}
