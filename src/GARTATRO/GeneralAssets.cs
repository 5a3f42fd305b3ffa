using System;
using System.Web;

namespace GARTATRO
{
    /// <summary>The general helpers of the asset pages, each as its callers use it.</summary>
    public static partial class General
    {
        /// <summary>
        /// An IPv4 address as the number the asset tables keep (IPNumeric): each part after the
        /// first padded to three digits ("192.168.1.5" gives "192168001005"); "" when it is no address.
        /// </summary>
        public static object IPtoIPnumeric(string ipAddress)
        {
            return CF.AssetgroupsActions.IPtoIPnumeric(ipAddress ?? "");
        }

        /// <summary>A comment's HTML-encoded text as it is shown: its line breaks kept.</summary>
        public static string FixMessage(string message)
        {
            return (message ?? "").Replace("\r\n", "\n").Replace("\n", "<br />");
        }

        /// <summary>A search box's text inside a LIKE pattern, matched as typed: [, % and _ in brackets; empty when the box was not sent.</summary>
        public static string SearchReplace(string value)
        {
            return (value ?? "").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
        }

        /// <summary>The setting Actionpath (tsysconfig), the folder the asset page's actions run from; "" when not set.</summary>
        public static string GetActionPath()
        {
            return Convert.ToString(DB.ExecuteScalar("SELECT TOP 1 Actionpath FROM tsysconfig"));
        }

        /// <summary>The asset menu's class for the item of this sub page: "seltext" when the request shows it (subdet).</summary>
        public static string getSubclass(string subdet)
        {
            return string.Equals(HttpContext.Current.Request["subdet"], subdet, StringComparison.OrdinalIgnoreCase) ? "seltext" : "";
        }
    }
}
