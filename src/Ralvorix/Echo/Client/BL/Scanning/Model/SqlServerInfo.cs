/*
 * Describes one database server instance, with its paths, version details and service name, plus
 * the databases found on it, and renders all of it as one SqlServer element. ToXml writes the
 * scalar fields first. It then appends each SqlDatbaseInfo's own Database element in list order
 * before closing. The nested output therefore depends on that class's ToXml keeping its element
 * balanced. The instance holds no other state and checks nothing, so values are written exactly as
 * last set.
 */
using System.Collections.Generic;
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	public class SqlServerInfo : IScanResult
	{
		private string _DataPath;

		private string _FileVersion;

		private string _InstallPath;

		private string _isWow64;

		private string _Language;

		private string _SkuName;

		private string _SpLevel;

		private string _Version;

		private string _DisplayVersion;

		private string _ServiceName;

		/// <summary>
		/// Starts empty so that ToXml can loop without a null check; assigning null through the
		/// setter makes that loop throw.
		/// </summary>
		private List<SqlDatbaseInfo> _Databases = new List<SqlDatbaseInfo>();

		public string DataPath
		{
			get
			{
				return _DataPath;
			}
			set
			{
				_DataPath = value;
			}
		}

		public string FileVersion
		{
			get
			{
				return _FileVersion;
			}
			set
			{
				_FileVersion = value;
			}
		}

		public string InstallPath
		{
			get
			{
				return _InstallPath;
			}
			set
			{
				_InstallPath = value;
			}
		}

		public string isWow64
		{
			get
			{
				return _isWow64;
			}
			set
			{
				_isWow64 = value;
			}
		}

		public string Language
		{
			get
			{
				return _Language;
			}
			set
			{
				_Language = value;
			}
		}

		public string SkuName
		{
			get
			{
				return _SkuName;
			}
			set
			{
				_SkuName = value;
			}
		}

		public string SpLevel
		{
			get
			{
				return _SpLevel;
			}
			set
			{
				_SpLevel = value;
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

		public string DisplayVersion
		{
			get
			{
				return _DisplayVersion;
			}
			set
			{
				_DisplayVersion = value;
			}
		}

		public string ServiceName
		{
			get
			{
				return _ServiceName;
			}
			set
			{
				_ServiceName = value;
			}
		}

		public List<SqlDatbaseInfo> Databases
		{
			get
			{
				return _Databases;
			}
			set
			{
				_Databases = value;
			}
		}

		public string ToXml()
		{
			StringBuilder stringBuilder = new StringBuilder("<SqlServer>");
			stringBuilder.AppendLine();
			// The path and file version fields are encoded but not trimmed; the fields after them
			// are trimmed as well.
			stringBuilder.AppendLine("<DataPath>" + MyStrings.XMLEncode(DataPath) + "</DataPath>");
			stringBuilder.AppendLine("<FileVersion>" + MyStrings.XMLEncode(FileVersion) + "</FileVersion>");
			stringBuilder.AppendLine("<InstallPath>" + MyStrings.XMLEncode(InstallPath) + "</InstallPath>");
			// isWow64 is a string here, so whatever text was stored is written as it is, not as a
			// normalized boolean.
			stringBuilder.AppendLine("<IsWow64>" + MyStrings.XMLEncode(MyStrings.Trim(isWow64)) + "</IsWow64>");
			stringBuilder.AppendLine("<Language>" + MyStrings.XMLEncode(MyStrings.Trim(Language)) + "</Language>");
			stringBuilder.AppendLine("<SkuName>" + MyStrings.XMLEncode(MyStrings.Trim(SkuName)) + "</SkuName>");
			stringBuilder.AppendLine("<SPLevel>" + MyStrings.XMLEncode(MyStrings.Trim(SpLevel)) + "</SPLevel>");
			stringBuilder.AppendLine("<Version>" + MyStrings.XMLEncode(MyStrings.Trim(Version)) + "</Version>");
			stringBuilder.AppendLine("<DisplayVersion>" + MyStrings.XMLEncode(MyStrings.Trim(DisplayVersion)) + "</DisplayVersion>");
			stringBuilder.AppendLine("<ServiceName>" + MyStrings.XMLEncode(MyStrings.Trim(ServiceName)) + "</ServiceName>");
			// Each database fragment ends with its own newline, so the fragments stack one per
			// block before the closing tag.
			foreach (SqlDatbaseInfo database in Databases)
			{
				stringBuilder.Append(database.ToXml());
			}
			stringBuilder.AppendLine("</SqlServer>");
			return stringBuilder.ToString();
		}
	}
}
