using System.Collections.Generic;
using System.Data;
using System.Reflection;
using LibraryUtils = Ralvorix.Service.Utilities.Utils;

namespace GARTATRO
{
    /// <summary>The web console's helpers; the data ones are the library's (Ralvorix.Service.Utilities.Utils).</summary>
    public static class Utils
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

        /// <summary>Cuts text to at most length characters; null stays null.</summary>
        public static string TrimToLength(string text, int length)
        {
            return text != null && text.Length > length ? text.Substring(0, length) : text;
        }
    }
}
