/*
 * Carries one product's name, id and serial number, and renders them as three trimmed, XML-encoded
 * elements with no wrapper element. ToXml reads the properties as they stand, so they must be set
 * first.
 */
using System.Text;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Service.Domain;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	public class SerialInfo : IScanResult
	{
		private string _ProductName;

		private string _ProductId;

		private string _ProductSerial;

		public string ProductName
		{
			get
			{
				return _ProductName;
			}
			set
			{
				_ProductName = value;
			}
		}

		public string ProductId
		{
			get
			{
				return _ProductId;
			}
			set
			{
				_ProductId = value;
			}
		}

		public string ProductSerial
		{
			get
			{
				return _ProductSerial;
			}
			set
			{
				_ProductSerial = value;
			}
		}

		public string ToXml()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("<ProductName>" + MyStrings.XMLEncode(MyStrings.Trim(ProductName)) + "</ProductName>");
			stringBuilder.AppendLine("<ProductId>" + MyStrings.XMLEncode(MyStrings.Trim(ProductId)) + "</ProductId>");
			// The trailing CRLF adds a blank line after the record, like the other flat result
			// fragments.
			stringBuilder.AppendLine("<ProductSerial>" + MyStrings.XMLEncode(MyStrings.Trim(ProductSerial)) + "</ProductSerial>\r\n");
			return stringBuilder.ToString();
		}
	}
}
