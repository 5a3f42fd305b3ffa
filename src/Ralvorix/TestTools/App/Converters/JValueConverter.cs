/*
 * Formats JSON leaf values for display: strings are wrapped in double quotes, JSON nulls show as
 * "Null", and all other values pass through unchanged, one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Newtonsoft.Json.Linq;

namespace Ralvorix.TestTools.App.Converters
{
	public sealed class JValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var result = value as JValue;
			if (result != null)
			{
				switch (result.Type)
				{
					case JTokenType.String:
						// Quotes set a string apart from a number with the same text, so the
						// string 5 shows as "5" and the number shows as 5.
						return "\"" + result.Value + "\"";
					case JTokenType.Null:
						return "Null";
				}
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException(GetType().Name + " can only be used for one way conversion.");
		}
	}
}
