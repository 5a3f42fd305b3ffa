using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Renci.SshNet;

namespace TesterCore_SSH
{
	/// <summary>
	/// The SSH probe: the server's banner, then, with a user name, the given commands run over SSH.NET.
	/// </summary>
	public static class SshScanning
	{
		/// <summary>
		/// Returns "Banner" with the server's identification line, then one entry per command
		/// (label -> command's output). A failed sign-in or command is reported as an entry unless
		/// throwOnError is set.
		/// </summary>
		public static Dictionary<string, string> scanSsh(string ip, Dictionary<string, string> commands, string username, string password, int port, int timeout, bool throwOnError)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			try
			{
				using (TcpClient tcp = new TcpClient())
				{
					if (!tcp.ConnectAsync(ip, port).Wait(timeout))
					{
						return result;
					}
					tcp.ReceiveTimeout = timeout;
					// The server sends its identification line ("SSH-2.0-...") first; lines before it may be
					// a pre-login message.
					StreamReader reader = new StreamReader(tcp.GetStream(), Encoding.ASCII);
					string line;
					while ((line = reader.ReadLine()) != null && !line.StartsWith("SSH-"))
					{
					}
					if (line != null)
					{
						result["Banner"] = line;
					}
				}
				if (string.IsNullOrEmpty(username))
				{
					return result;
				}
				ConnectionInfo info = new ConnectionInfo(ip, port, username, new PasswordAuthenticationMethod(username, password));
				info.Timeout = TimeSpan.FromMilliseconds(timeout);
				using (SshClient client = new SshClient(info))
				{
					client.Connect();
					foreach (KeyValuePair<string, string> command in commands)
					{
						using (SshCommand run = client.CreateCommand(command.Value))
						{
							run.CommandTimeout = TimeSpan.FromMilliseconds(timeout);
							result[command.Key] = run.Execute().Trim();
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (throwOnError)
				{
					throw;
				}
				result["Error"] = ex.Message;
			}
			return result;
		}
	}
}
