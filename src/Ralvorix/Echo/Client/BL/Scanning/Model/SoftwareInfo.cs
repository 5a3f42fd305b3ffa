/*
 * Describes one installed program and serializes it as six flat XML elements for the scan report.
 * The publisher is written under SoftwareVendor and the installer flag under SoftwareW, so
 * renaming a property does not change the XML. The element names are what readers of the output
 * depend on.
 */
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	public class SoftwareInfo : IScanResult
	{
		private string _SoftwareName;

		private string _SoftwarePublisher;

		private string _InstallDate;

		private string _Version;

		private bool _IsWindowsInstaller;

		private bool _IsCurrentUser;

		public string SoftwareName
		{
			get
			{
				return _SoftwareName;
			}
			set
			{
				_SoftwareName = value;
			}
		}

		public string SoftwarePublisher
		{
			get
			{
				return _SoftwarePublisher;
			}
			set
			{
				_SoftwarePublisher = value;
			}
		}

		public string InstallDate
		{
			get
			{
				return _InstallDate;
			}
			set
			{
				_InstallDate = value;
			}
		}

		public string Version
		{
			get
			{
				return _Version;
			}
			set
			{
				_Version = value;
			}
		}

		public bool IsWindowsInstaller
		{
			get
			{
				return _IsWindowsInstaller;
			}
			set
			{
				_IsWindowsInstaller = value;
			}
		}

		public bool IsCurrentUser
		{
			get
			{
				return _IsCurrentUser;
			}
			set
			{
				_IsCurrentUser = value;
			}
		}

		public string ToXml()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("<SoftwareName>" + MyStrings.XMLEncode(MyStrings.Trim(SoftwareName)) + "</SoftwareName>");
			stringBuilder.AppendLine("<SoftwareVendor>" + MyStrings.XMLEncode(MyStrings.Trim(SoftwarePublisher)) + "</SoftwareVendor>");
			// The install date falls back to an empty string when null, but unlike the name it is
			// not trimmed.
			stringBuilder.AppendLine("<SoftwareDate>" + MyStrings.XMLEncode(InstallDate ?? string.Empty) + "</SoftwareDate>");
			// Version is passed to XMLEncode as it is, with no trim and no null fallback.
			stringBuilder.AppendLine("<SoftwareVersion>" + MyStrings.XMLEncode(Version) + "</SoftwareVersion>");
			// Booleans go through ToXmlString and then get the same trim and encoding as the text
			// fields.
			stringBuilder.AppendLine("<SoftwareW>" + MyStrings.XMLEncode(MyStrings.Trim(IsWindowsInstaller.ToXmlString())) + "</SoftwareW>");
			stringBuilder.AppendLine("<IsCurrentUser>" + MyStrings.XMLEncode(MyStrings.Trim(IsCurrentUser.ToXmlString())) + "</IsCurrentUser>\r\n");
			return stringBuilder.ToString();
		}
	}
}
