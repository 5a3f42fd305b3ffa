/*
 * A plain pair of key and value strings with no checks; either may be null until it is set.
 */
using System.Diagnostics;

namespace Ralvorix.Echo.Client.BL.Scanning.Model
{
	[DebuggerDisplay("Key", Name = "{Value}")]
	public class ScanRecord
	{
		private string _Key;

		private string _Value;

		public string Key
		{
			get
			{
				return _Key;
			}
			set
			{
				_Key = value;
			}
		}

		public string Value
		{
			get
			{
				return _Value;
			}
			set
			{
				_Value = value;
			}
		}
	}
}
