/*
 * Collects as constants the WMI namespace paths a scan can query. The doubled backslashes are C#
 * escapes, so each path holds single backslashes.
 */
namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	public class SubKeys
	{
		public const string Cimv2 = "root\\cimv2";

		public const string Wmi = "root\\wmi";

		public const string SecurityCenter = "root\\securitycenter";

		public const string SecurityCenter2 = "root\\securitycenter2";

		public const string MicrosoftTPM = "root\\cimv2\\Security\\MicrosoftTPM";

		public const string MicrosoftVolumeEncryption = "root\\cimv2\\Security\\MicrosoftVolumeEncryption";

		public const string Virtualization = "root\\virtualization";
	}
}
