/*
 * Calls a public parameterless method, named by the binding parameter, on the bound object and
 * returns the children of the first JSON token it yields; conversion runs one way only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Newtonsoft.Json.Linq;

namespace Ralvorix.TestTools.App.Converters
{
	public class ComplexPropertyMethodToValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var name = parameter as string;

			// A null value or a non-string parameter gives null instead of an error.
			if( value == null || name == null )
			{
				return null;
			}

			var method = value.GetType().GetMethod(name, new Type[0]);
			if (method == null)
			{
				return null;
			}

			// The method must return a sequence of JToken with at least one element, or the cast
			// or First() throws.
			return ((IEnumerable<JToken>)method.Invoke(value, new object[0])).First().Children();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException(GetType().Name + " can only be used for one way conversion.");
		}
	}
}
