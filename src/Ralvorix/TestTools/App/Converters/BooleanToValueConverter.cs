/*
 * Maps a bool to one of two configured objects for WPF bindings, optionally swapped by an Inverted
 * parameter, and maps back by comparing with TrueValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ralvorix.TestTools.App.Converters
{
	public class BooleanToValueConverter : IValueConverter
	{
		public object TrueValue { get; set; }
		public object FalseValue { get; set; }
		public bool CanConvertBack { get; set; }

		/// <summary>
		/// Non-bool input, including null, gives null. A parameter of Inverted.Yes makes true yield
		/// FalseValue and false yield TrueValue; any other parameter keeps the plain mapping.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			object returnValue = null;
			if( value is bool )
			{
				var invert = false;
				if( parameter is Inverted )
				{
					invert = ((Inverted)parameter == Inverted.Yes);
				}
				if( invert )
				{
					returnValue = (bool)value ? FalseValue : TrueValue;
				}
				else
				{
					returnValue = (bool)value ? TrueValue : FalseValue;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Only a match with TrueValue counts as true. Strings match case-insensitively, so "YES"
		/// equals a TrueValue of "yes", and a value of another runtime type gives false.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if( !CanConvertBack )
			{
				throw new InvalidOperationException("Converter is configured not to conver back");
			}

			if (value == null)
				return TrueValue == null;

			var result = false;
			if (value.GetType() == TrueValue.GetType())
			{
				if( value is string )
				{
					result = (value as string).Equals(TrueValue as string, StringComparison.InvariantCultureIgnoreCase);
				}
				else
				{
					result = value.Equals(TrueValue);
				}
			}

			return result;
		}
	}
}
