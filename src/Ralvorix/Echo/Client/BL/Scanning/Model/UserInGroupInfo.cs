/*
 * Describes an account's membership in a group, along with the group's admin flag, and renders it
 * as five flat XML elements followed by a blank line.
 */
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	public class UserInGroupInfo : IScanResult
	{
		private bool _IsAdminGroup;

		private string _GroupName;

		private string _DomainName;

		private string _UserName;

		private string _AccountType;

		public bool IsAdminGroup
		{
			get
			{
				return _IsAdminGroup;
			}
			set
			{
				_IsAdminGroup = value;
			}
		}

		public string GroupName
		{
			get
			{
				return _GroupName;
			}
			set
			{
				_GroupName = value;
			}
		}

		public string DomainName
		{
			get
			{
				return _DomainName;
			}
			set
			{
				_DomainName = value;
			}
		}

		public string UserName
		{
			get
			{
				return _UserName;
			}
			set
			{
				_UserName = value;
			}
		}

		public string AccountType
		{
			get
			{
				return _AccountType;
			}
			set
			{
				_AccountType = value;
			}
		}

		public string ToXml()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The admin flag comes from ToXmlString and is written without encoding or trimming.
			stringBuilder.AppendLine("<IsAdminGroup>" + IsAdminGroup.ToXmlString() + "</IsAdminGroup>");
			// Unlike most result types, these text fields are encoded but never trimmed, so
			// surrounding spaces from the source stay in the output.
			stringBuilder.AppendLine("<GroupName>" + MyStrings.XMLEncode(GroupName) + "</GroupName>");
			stringBuilder.AppendLine("<DomainName>" + MyStrings.XMLEncode(DomainName) + "</DomainName>");
			stringBuilder.AppendLine("<UserName>" + MyStrings.XMLEncode(UserName) + "</UserName>");
			// The trailing CRLF leaves a blank line that separates this record from the next one.
			stringBuilder.AppendLine("<AccountType>" + MyStrings.XMLEncode(AccountType) + "</AccountType>\r\n");
			return stringBuilder.ToString();
		}
	}
}
