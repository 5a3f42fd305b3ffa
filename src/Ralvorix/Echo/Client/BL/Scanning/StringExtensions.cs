/*
 * Null-tolerant string helpers plus a converter for values that may be null or DBNull.
 */
using System;
using System.Xml;
using Ralvorix.Echo.Client.Tools;

namespace Ralvorix.Echo.Client.BL.Scanning
{
	public static class StringExtensions
	{
		public static string Trimm(this string value)
		{
			return value?.Trim() ?? string.Empty;
		}

		public static string XMLEncode(this string value)
		{
			// Non-name characters become _xHHHH_ escapes, e.g. "a b" becomes "a_x0020_b";
			// XMLDecode reverses this.
			return value != null ? XmlConvert.EncodeName(value) : string.Empty;
		}

		public static string XMLDecode(this string value)
		{
			return value != null ? XmlConvert.DecodeName(value) : string.Empty;
		}

        public static T FixDbNull<T>(object o)
        {
            try
            {
                if (o == null || o is DBNull) return default(T); // returns the default value for the type
                // Unboxing must match exactly, so a boxed long requested as int throws, is logged
                // and yields 0.
                return (T)o;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return default(T);
            }

        }
    }
}
