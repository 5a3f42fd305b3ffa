/*
 * Holds what a scan learned about one file and renders it through ToXml as a flat run of XML
 * elements. Callers fill the properties and then call ToXml. The class keeps no other state and
 * checks nothing, so any property may still be null when ToXml runs. The output has no enclosing
 * element, so whoever collects the fragments must supply the wrapper.
 */
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	public class ScanFileInfo : IScanResult
	{
		private bool _IsFound;

		private string _FullPath;

		private string _Version;

		private string _CompanyName;

		private string _Filesize;

		private string _CreationDate;

		private string _LastAccessed;

		private string _LastModified;

		public bool IsFound
		{
			get
			{
				return _IsFound;
			}
			set
			{
				_IsFound = value;
			}
		}

		public string FullPath
		{
			get
			{
				return _FullPath;
			}
			set
			{
				_FullPath = value;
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

		public string CompanyName
		{
			get
			{
				return _CompanyName;
			}
			set
			{
				_CompanyName = value;
			}
		}

		public string Filesize
		{
			get
			{
				return _Filesize;
			}
			set
			{
				_Filesize = value;
			}
		}

		public string CreationDate
		{
			get
			{
				return _CreationDate;
			}
			set
			{
				_CreationDate = value;
			}
		}

		public string LastAccessed
		{
			get
			{
				return _LastAccessed;
			}
			set
			{
				_LastAccessed = value;
			}
		}

		public string LastModified
		{
			get
			{
				return _LastModified;
			}
			set
			{
				_LastModified = value;
			}
		}

		public string ToXml()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The found flag is written as 1 or 0, so an object whose flag was never set reports
			// 0.
			stringBuilder.AppendLine("<FileStatus>" + (IsFound ? "1" : "0") + "</FileStatus>");
			// Only the path, version and company name are XML-encoded. Size and the dates are
			// trimmed but written raw, so they must never hold markup characters.
			stringBuilder.AppendLine("<FileName>" + MyStrings.XMLEncode(MyStrings.Trim(FullPath)) + "</FileName>");
			stringBuilder.AppendLine("<FileVersion>" + MyStrings.XMLEncode(MyStrings.Trim(Version)) + "</FileVersion>");
			stringBuilder.AppendLine("<FileCompany>" + MyStrings.XMLEncode(MyStrings.Trim(CompanyName)) + "</FileCompany>");
			stringBuilder.AppendLine("<FileSize>" + MyStrings.Trim(Filesize) + "</FileSize>");
			stringBuilder.AppendLine("<FileCreationDate>" + MyStrings.Trim(CreationDate) + "</FileCreationDate>");
			stringBuilder.AppendLine("<FileLastAccessed>" + MyStrings.Trim(LastAccessed) + "</FileLastAccessed>");
			// The extra CRLF after the last element, plus the one AppendLine adds, leaves a blank
			// line that separates this record from the next when fragments are concatenated.
			stringBuilder.AppendLine("<FileLastModified>" + MyStrings.Trim(LastModified) + "</FileLastModified>\r\n");
			return stringBuilder.ToString();
		}
	}
}
