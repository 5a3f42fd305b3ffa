using System;
using System.Net;
using System.Net.Sockets;
using TesterCore;

/// <summary>
/// The management controller ping (RMCP, UDP 623).
/// </summary>
internal static class RmcpPing
{
	private const int RmcpPort = 623;

	/// <summary>
	/// Sends an ASF presence ping to ip and reads the platform data from the pong. Throws when nothing
	/// answers (SocketException on the timeout) or the answer is no pong.
	/// </summary>
	public static RMCPPingSample.PlatformData GetPlatformData(string ip)
	{
		// RMCP header (version 6, reserved, sequence 0xFF = no ack, class 6 = ASF), then the ASF message:
		// IANA number 4542, type 0x80 = presence ping, tag, reserved, data length 0.
		byte[] ping = { 0x06, 0x00, 0xFF, 0x06, 0x00, 0x00, 0x11, 0xBE, 0x80, 0x01, 0x00, 0x00 };
		using (UdpClient udp = new UdpClient())
		{
			udp.Client.ReceiveTimeout = 3000;
			udp.Send(ping, ping.Length, ip, RmcpPort);
			IPEndPoint from = null;
			byte[] pong = udp.Receive(ref from);
			// The pong (type 0x40) carries, after the 12-byte header, the IANA number (4 bytes) and the
			// OEM-defined data (4 bytes), read here as major version, minor version, provisioning state.
			if (pong.Length < 20 || pong[8] != 0x40)
			{
				throw new InvalidOperationException("no presence pong");
			}
			return new RMCPPingSample.PlatformData
			{
				MajorVersion = pong[16],
				MinorVersion = pong[17],
				ProvisioningState = pong[18]
			};
		}
	}
}
