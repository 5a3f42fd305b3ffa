/*
 * Two field types override Value so that raw text is normalised as soon as it is assigned, and a
 * dictionary type groups fields under label keys. Readers of Value get only the normalised result,
 * never the raw input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ralvorix.Scanning.Linux.Model
{
	public class SMBiosHexField : SMBiosField
	{
		private readonly string _defaultValue;
		private string _realValue;

		public SMBiosHexField(string biosname, string defaultValue) : base(biosname, Int32.MaxValue)
		{
			_defaultValue = defaultValue;
		}

		public override string Value
		{
			get { return _realValue; }
			set
			{
				if (!String.IsNullOrEmpty(value))
				{
					// Lowercasing first lets both "0x" and "0X" prefixes match the ordinal search.
					string val = value.ToLowerInvariant();
					int i = val.IndexOf("0x",StringComparison.Ordinal);
					if (i >= 0)
					{
						val = val.Substring(i);
						i = val.IndexOf(' ');
						if (i >= 0)
						{
							// Only the first hex token is kept, so "0x1a bytes" becomes "0x1a",
							// which parses to 26 and is stored as "26". Text after "0x" that
							// Convert.ToInt32 cannot read as hex throws instead of falling back to
							// the default.
							val = val.Remove(i);
						}
						_realValue = !String.IsNullOrWhiteSpace(val) ? Convert.ToInt32(val, 16).ToString(CultureInfo.InvariantCulture) : _defaultValue;
					}
					else
					{
						_realValue = _defaultValue;
					}
				}
				else
				{
					_realValue = _defaultValue;
				}
			}
		}
	}

	public class SMBiosIndexedField : SMBiosField
	{
		private readonly Dictionary<string, string> _indexedValues;
		private readonly string _defaultValue;
		private string _realValue;

		public SMBiosIndexedField(string biosname, Dictionary<string, string> indexedValues, string defaultValue) : base(biosname, Int32.MaxValue)
		{
			_indexedValues = indexedValues ?? new Dictionary<string, string>();
			_defaultValue = defaultValue;
		}

		public override string Value
		{
			get { return _realValue; }
			set
			{
				if (String.IsNullOrEmpty(value))
				{
				    _realValue = _defaultValue;
				}
				else
				{
					// The lookup key is lowercased, so a map whose keys contain uppercase letters
					// never matches under the default comparer, and those values fall back to the
					// default.
					_realValue = _indexedValues.ContainsKey(value.ToLowerInvariant()) ? _indexedValues[value.ToLowerInvariant()] : _defaultValue;
				}
			}
		}
	}

	/// <summary>
	/// The constructor stores pairs through the indexer, so a repeated key keeps its last value
	/// instead of throwing as Add would.
	/// </summary>
	public class SMBiosItem : Dictionary<string, SMBiosField>
	{
		public SMBiosItem(params KeyValuePair<string, SMBiosField>[] fields)
		{
			foreach (var item in fields)
			{
				this[item.Key] = item.Value;
			}
		}
	}
}
