using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Data;
using System.Reflection;
using LibraryUtils = Ralvorix.Service.Utilities.Utils;

namespace GARTATRO
{
    /// <summary>The web console's helpers; the data ones are the library's (Ralvorix.Service.Utilities.Utils).</summary>
    public static partial class Utils
    {
        public static T FixDbNull<T>(object o)
        {
            return LibraryUtils.FixDbNull<T>(o);
        }

        public static List<T> DataTableToList<T>(DataTable table) where T : class, new()
        {
            return LibraryUtils.DataTableToList<T>(table);
        }

        public static T DataRowToObject<T>(DataRow row, PropertyInfo[] properties = null) where T : class, new()
        {
            return LibraryUtils.DataRowToObject<T>(row, properties);
        }

        /// <summary>GETs the url and returns the answer's body; an error status throws.</summary>
        public static string HttpGet(string url)
        {
            using (var client = new WebClient())
            {
                return client.DownloadString(ApiUrl(url));
            }
        }

        /// <summary>POSTs the JSON content to the url and returns the answer's body; an error status throws.</summary>
        public static string HttpPost(string url, string content)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString(ApiUrl(url), content);
            }
        }

        /// <summary>The url with its scheme, host and port taken from the setting ApiBaseUrl when that is set (a local stand-in for the vendor's API).</summary>
        internal static string ApiUrl(string url)
        {
            string baseUrl = ConfigurationManager.AppSettings["ApiBaseUrl"];
            if (string.IsNullOrEmpty(baseUrl))
            {
                return url;
            }

            var uri = new Uri(url);
            return new Uri(new Uri(baseUrl), uri.PathAndQuery).ToString();
        }

        /// <summary>Cuts text to at most length characters; null stays null.</summary>
        public static string TrimToLength(string text, int length)
        {
            return text != null && text.Length > length ? text.Substring(0, length) : text;
        }

        /// <summary>The current request's query string again, each name and value URL-encoded.</summary>
        public static string GetEncodedQueryString()
        {
            var query = System.Web.HttpContext.Current.Request.QueryString;
            var parts = new List<string>();
            foreach (string key in query.AllKeys)
            {
                if (key == null)
                {
                    continue;
                }
                foreach (string value in query.GetValues(key) ?? new string[0])
                {
                    parts.Add(System.Web.HttpUtility.UrlEncode(key) + "=" + System.Web.HttpUtility.UrlEncode(value));
                }
            }
            return string.Join("&", parts);
        }

        /// <summary>
        /// Splits the text at each separator (ignoring case), trims the pieces and joins them again with
        /// their separators: "OU=Sales , DC=corp" becomes "OU=Sales,DC=corp".
        /// </summary>
        public static string SplitTrimAndJoin(string text, List<string> separators)
        {
            if (text == null) return null;
            var pattern = "(" + string.Join("|", separators.ConvertAll(System.Text.RegularExpressions.Regex.Escape)) + ")";
            var pieces = System.Text.RegularExpressions.Regex.Split(text, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return string.Concat(Array.ConvertAll(pieces, p => p.Trim()));
        }
    }
}
