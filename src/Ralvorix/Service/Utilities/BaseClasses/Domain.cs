/*
 * Names an Active Directory domain by its ADSI, DNS and NetBIOS names, and keeps a username,
 * SecureString password and a KeyRing of credentials.
 */
using System;
using System.Security;
using Ralvorix.Service.Utilities.Credentials;

namespace Ralvorix.Service.Utilities.BaseClasses;

public class Domain
{
	public KeyRing credentials = new KeyRing();

	public string ADSIName;

	public string DnsName;

	public string NetbiosName;

	public SecureString Password;

	public string Username;

	/// <summary>
	/// Each non-blank name is appended after its own decrypted prefix, then commas and whitespace
	/// at the ends are removed. If no name is set, the result becomes a fixed decrypted fallback
	/// instead of an empty string.
	/// </summary>
	public override string ToString()
	{
		string description = string.Empty;
		if (!string.IsNullOrWhiteSpace(this.ADSIName))
		{
			description = description + StringDecryptor.Decrypt(-1798136735) + this.ADSIName;
		}
		if (!string.IsNullOrWhiteSpace(this.DnsName))
		{
			description = description + StringDecryptor.Decrypt(-1798136713) + this.DnsName;
		}
		if (!string.IsNullOrWhiteSpace(this.NetbiosName))
		{
			description = description + StringDecryptor.Decrypt(-1798136710) + this.NetbiosName;
		}
		description = description.Trim(',').Trim();
		if (string.IsNullOrWhiteSpace(description))
		{
			description = StringDecryptor.Decrypt(-1798136747);
		}
		return description;
	}
}
