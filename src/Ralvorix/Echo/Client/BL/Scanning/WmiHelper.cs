using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Ralvorix.Echo.Client.BL;
using Ralvorix.Echo.Client.BL.Scanning.Model;
using Ralvorix.Echo.Client.Tools;

/// <summary>
/// The WMI queries of the Windows scan: each object a query returns becomes one ScanCollection,
/// with a record per property (arrays joined with commas, null as an empty string).
/// </summary>
public static class WmiHelper
{
    /// <summary>
    /// Runs the query on this computer in the given namespace. Returns null when the query fails.
    /// </summary>
    public static List<ScanCollection> GetWmi(WindowsScan computer, Section section, string nameSpace, string query, bool logErrors)
    {
        try
        {
            if (computer.ModeDebug) Log.Verbose(section + ": " + query);
            var result = new List<ScanCollection>();
            using (var searcher = new ManagementObjectSearcher(new ManagementScope(@"\\.\" + nameSpace), new ObjectQuery(query)))
            {
                searcher.Options.ReturnImmediately = true;
                searcher.Options.Rewindable = false;
                searcher.Options.Timeout = TimeSpan.FromMinutes(15);
                foreach (ManagementBaseObject managementObject in searcher.Get())
                {
                    var collection = new ScanCollection();
                    foreach (PropertyData property in managementObject.Properties)
                    {
                        collection.Add(new ScanRecord { Key = property.Name, Value = ToText(property.Value) });
                    }
                    result.Add(collection);
                }
            }
            return result;
        }
        catch (Exception ex)
        {
            if (logErrors) Log.Error("WMI " + section + " failed: " + ex.Message);
            return null;
        }
    }

    /// <summary>
    /// True when the query (or, with isQuery false, the class) answers in the namespace.
    /// </summary>
    public static bool WmiQueryAvailable(string queryOrClass, string nameSpace, bool isQuery)
    {
        try
        {
            var query = isQuery ? queryOrClass : "SELECT * FROM " + queryOrClass;
            using (var searcher = new ManagementObjectSearcher(new ManagementScope(@"\\.\" + nameSpace), new ObjectQuery(query)))
            {
                searcher.Get().Count.ToString();
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static string ToText(object value)
    {
        if (value == null) return string.Empty;
        if (value is string || !(value is IEnumerable)) return value.ToString();
        return string.Join(",", ((IEnumerable)value).Cast<object>());
    }
}
