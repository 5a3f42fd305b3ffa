/*
 * Records one database's name and its data and log file sizes, all kept as strings, and renders
 * them as a self-contained Database element. SqlServerInfo.ToXml appends one of these for each
 * entry in its Databases list.
 */
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	public class SqlDatbaseInfo : IScanResult
	{
		private string _DataFilesSizeKb;

		private string _LogFilesSizeKb;

		private string _LogFilesUsedSizeKb;

		private string _Name;

		public string DataFilesSizeKb
		{
			get
			{
				return _DataFilesSizeKb;
			}
			set
			{
				_DataFilesSizeKb = value;
			}
		}

		public string LogFilesSizeKb
		{
			get
			{
				return _LogFilesSizeKb;
			}
			set
			{
				_LogFilesSizeKb = value;
			}
		}

		public string LogFilesUsedSizeKb
		{
			get
			{
				return _LogFilesUsedSizeKb;
			}
			set
			{
				_LogFilesUsedSizeKb = value;
			}
		}

		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

		public string ToXml()
		{
			// Seeding the builder with the opening tag and then calling AppendLine puts that tag
			// on its own line, like the closing tag added last.
			StringBuilder stringBuilder = new StringBuilder("<Database>");
			stringBuilder.AppendLine();
			// The size values are encoded but not trimmed, so any spaces in them reach the output;
			// only Name is trimmed.
			stringBuilder.AppendLine("<DataFilesSizeKb>" + MyStrings.XMLEncode(DataFilesSizeKb) + "</DataFilesSizeKb>");
			stringBuilder.AppendLine("<LogFilesSizeKb>" + MyStrings.XMLEncode(LogFilesSizeKb) + "</LogFilesSizeKb>");
			stringBuilder.AppendLine("<LogFilesUsedSizeKb>" + MyStrings.XMLEncode(LogFilesUsedSizeKb) + "</LogFilesUsedSizeKb>");
			stringBuilder.AppendLine("<Name>" + MyStrings.XMLEncode(MyStrings.Trim(Name)) + "</Name>");
			stringBuilder.AppendLine("</Database>");
			return stringBuilder.ToString();
		}
	}
}
