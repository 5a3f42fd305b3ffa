using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TesterCore_SNMP_51
{
	/// <summary>
	/// The SNMP probe: v2c (then v1) get requests for the system group on UDP 161, written here (no
	/// SNMP package is served).
	/// </summary>
	public class SnmpScanner
	{
		private static readonly string[][] SystemGroup =
		{
			new[] { "sysDescr", "1.3.6.1.2.1.1.1.0" },
			new[] { "sysObjectID", "1.3.6.1.2.1.1.2.0" },
			new[] { "sysUpTime", "1.3.6.1.2.1.1.3.0" },
			new[] { "sysContact", "1.3.6.1.2.1.1.4.0" },
			new[] { "sysName", "1.3.6.1.2.1.1.5.0" },
			new[] { "sysLocation", "1.3.6.1.2.1.1.6.0" }
		};

		private readonly string ip;

		private readonly string community;

		private readonly string readCommunity;

		private readonly string writeCommunity;

		private readonly int timeout;

		private int requestId = Environment.TickCount & 0x7FFFFFFF;

		/// <summary>
		/// user and password are the SNMPv3 choices the scan is given; the v1/v2c requests made here
		/// do not use them.
		/// </summary>
		public SnmpScanner(string ip, byte user, byte password, string community, string readCommunity, string writeCommunity, int timeout)
		{
			this.ip = ip;
			this.community = community;
			this.readCommunity = readCommunity;
			this.writeCommunity = writeCommunity;
			this.timeout = timeout;
		}

		/// <summary>
		/// The system group as "name: value" lines, asked with the scan's community; then whether the
		/// read and write communities (when given) are answered. Empty when nothing answers.
		/// </summary>
		public List<string> getSnmpResult()
		{
			List<string> lines = new List<string>();
			List<string> values = Get(community, SystemGroup.Select(o => o[1]).ToArray());
			if (values == null)
			{
				return lines;
			}
			for (int i = 0; i < values.Count && i < SystemGroup.Length; i++)
			{
				lines.Add(SystemGroup[i][0] + ": " + values[i]);
			}
			foreach (string other in new[] { readCommunity, writeCommunity })
			{
				if (!string.IsNullOrEmpty(other))
				{
					lines.Add(other + ": " + (Get(other, SystemGroup[0][1]) != null ? "answers" : "no answer"));
				}
			}
			return lines;
		}

		/// <summary>
		/// Asks sysDescr with each community: community -> answer, or "no answer".
		/// </summary>
		public Dictionary<string, string> scanSnmp(List<string> communities)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (string name in communities.Where(c => !string.IsNullOrEmpty(c)).Distinct())
			{
				List<string> values = Get(name, SystemGroup[0][1]);
				result[name] = values == null ? "no answer" : values[0];
			}
			return result;
		}

		/// <summary>
		/// One get request, v2c first, then v1; the values in the order of oids, or null without answer.
		/// </summary>
		private List<string> Get(string name, params string[] oids)
		{
			foreach (int version in new[] { 1, 0 })
			{
				byte[] bindings = Tlv(0x30, oids.SelectMany(o => Tlv(0x30, Tlv(0x06, Oid(o)).Concat(new byte[] { 0x05, 0x00 }).ToArray())).ToArray());
				int id = ++requestId;
				byte[] pdu = Tlv(0xA0, Int(id).Concat(Int(0)).Concat(Int(0)).Concat(bindings).ToArray());
				byte[] message = Tlv(0x30, Int(version).Concat(Tlv(0x04, Encoding.ASCII.GetBytes(name))).Concat(pdu).ToArray());
				try
				{
					using (UdpClient udp = new UdpClient())
					{
						udp.Client.ReceiveTimeout = timeout;
						udp.Send(message, message.Length, ip, 161);
						IPEndPoint from = null;
						List<string> values = Parse(udp.Receive(ref from), id);
						if (values != null)
						{
							return values;
						}
					}
				}
				catch (SocketException)
				{
					// No answer (timeout) or port unreachable: try the next version.
				}
			}
			return null;
		}

		/// <summary>
		/// Reads a get response: message -> version, community, response PDU -> id, error status,
		/// error index, bindings. Null when it is not the answer to id or reports an error.
		/// </summary>
		private static List<string> Parse(byte[] data, int id)
		{
			List<byte[]> message = Children(Value(data, out _));
			List<byte[]> pdu = Children(Value(message[2], out byte pduTag));
			if (pduTag != 0xA2 || Integer(Value(pdu[0], out _)) != id || Integer(Value(pdu[1], out _)) != 0)
			{
				return null;
			}
			List<string> values = new List<string>();
			foreach (byte[] binding in Children(Value(pdu[3], out _)))
			{
				byte[] value = Value(Children(Value(binding, out _))[1], out byte tag);
				switch (tag)
				{
					case 0x04: values.Add(Encoding.UTF8.GetString(value).TrimEnd('\0')); break;
					case 0x06: values.Add(OidText(value)); break;
					case 0x02: case 0x41: case 0x42: case 0x43: case 0x46: values.Add(Integer(value).ToString()); break;
					case 0x40: values.Add(new IPAddress(value).ToString()); break;
					default: values.Add(string.Empty); break;
				}
			}
			return values;
		}

		private static byte[] Value(byte[] element, out byte tag)
		{
			int pos = 0;
			return Read(element, ref pos, out tag);
		}

		/// <summary>
		/// The value bytes of the element at pos (pos moves past it), with its tag.
		/// </summary>
		private static byte[] Read(byte[] data, ref int pos, out byte tag)
		{
			tag = data[pos++];
			int length = data[pos++];
			if (length > 0x80)
			{
				int count = length - 0x80;
				length = 0;
				for (int i = 0; i < count; i++)
				{
					length = (length << 8) | data[pos++];
				}
			}
			byte[] value = new byte[length];
			Array.Copy(data, pos, value, 0, length);
			pos += length;
			return value;
		}

		/// <summary>
		/// The elements inside a constructed value, each whole (tag, length, value).
		/// </summary>
		private static List<byte[]> Children(byte[] body)
		{
			List<byte[]> list = new List<byte[]>();
			int pos = 0;
			while (pos < body.Length)
			{
				int start = pos;
				Read(body, ref pos, out _);
				list.Add(body.Skip(start).Take(pos - start).ToArray());
			}
			return list;
		}

		private static long Integer(byte[] value)
		{
			long n = 0;
			foreach (byte part in value)
			{
				n = (n << 8) | part;
			}
			return n;
		}

		private static string OidText(byte[] value)
		{
			List<long> parts = new List<long> { value[0] / 40, value[0] % 40 };
			long n = 0;
			for (int i = 1; i < value.Length; i++)
			{
				n = (n << 7) | (uint)(value[i] & 0x7F);
				if ((value[i] & 0x80) == 0)
				{
					parts.Add(n);
					n = 0;
				}
			}
			return string.Join(".", parts);
		}

		private static byte[] Oid(string text)
		{
			int[] parts = text.Split('.').Select(int.Parse).ToArray();
			List<byte> bytes = new List<byte> { (byte)(parts[0] * 40 + parts[1]) };
			foreach (int part in parts.Skip(2))
			{
				List<byte> chunk = new List<byte> { (byte)(part & 0x7F) };
				for (int rest = part >> 7; rest > 0; rest >>= 7)
				{
					chunk.Insert(0, (byte)((rest & 0x7F) | 0x80));
				}
				bytes.AddRange(chunk);
			}
			return bytes.ToArray();
		}

		private static byte[] Int(int value)
		{
			byte[] bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
			int skip = 0;
			while (skip < 3 && ((bytes[skip] == 0 && bytes[skip + 1] < 0x80) || (bytes[skip] == 0xFF && bytes[skip + 1] >= 0x80)))
			{
				skip++;
			}
			return Tlv(0x02, bytes.Skip(skip).ToArray());
		}

		private static byte[] Tlv(byte tag, byte[] value)
		{
			MemoryStream stream = new MemoryStream();
			stream.WriteByte(tag);
			if (value.Length < 0x80)
			{
				stream.WriteByte((byte)value.Length);
			}
			else
			{
				stream.WriteByte(0x82);
				stream.WriteByte((byte)(value.Length >> 8));
				stream.WriteByte((byte)value.Length);
			}
			stream.Write(value, 0, value.Length);
			return stream.ToArray();
		}
	}
}
