using System;

namespace Ralvorix.Service.Utilities.Strings
{
    /// <summary>
    /// The library's string helpers (the agent's Ralvorix.Echo.Client.Tools.MyStrings has the same ones).
    /// </summary>
    public class MyStrings
    {
        public static bool IsDBNull(object o)
        {
            return o == DBNull.Value;
        }

        public static string Left(string text, int length)
        {
            if (text == null)
            {
                text = string.Empty;
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            else if (length == 0 || text.Length == 0)
            {
                return String.Empty;
            }
            else if (text.Length <= length)
            {
                return text;
            }
            else return text.Substring(0, length);
            
        }

        /// <summary>
        /// startIndex is zero-based. A start past the end yields an empty string, and length is
        /// clamped to the end.
        /// </summary>
        public static string Mid(string param, int startIndex, int length)
        {
            var result = String.Empty;

            if (param.Length > 0 && startIndex < param.Length)
            {
                if ((startIndex + length) > param.Length)
                {
                    length = param.Length - startIndex;
                }

                result = param.Substring(startIndex, length);
            }

            return result;
        }

        public static string Mid(string param, int startIndex)
        {
            var result = param.Substring(startIndex);
            return result;
        }

        public static string LCase(string param)
        {
            return param != null ? param.ToLowerInvariant() : String.Empty;
        }
    }
}
