using System.Text.RegularExpressions;

namespace GARTATRO
{
    /// <summary>Checks of the values the import files and forms hold.</summary>
    public static class RegexValidation
    {
        private static readonly Regex Ipv4Pattern = new Regex(@"^\s*0*(25[0-5]|2[0-4][0-9]|1?[0-9]?[0-9])(\.0*(25[0-5]|2[0-4][0-9]|1?[0-9]?[0-9])){3}\s*$");

        /// <summary>True for a dotted IPv4 address; leading zeros are allowed ("010.0.0.001").</summary>
        public static bool IPv4(string value)
        {
            return value != null && Ipv4Pattern.IsMatch(value);
        }
    }
}
