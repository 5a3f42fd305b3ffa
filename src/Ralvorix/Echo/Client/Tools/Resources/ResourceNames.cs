namespace Ralvorix.Echo.Client.Tools.Resources
{
    /// <summary>
    /// Shared formats of the scan data.
    /// </summary>
    public static class ResourceNames
    {
        /// <summary>
        /// Dates and times in the scan, as MyStrings writes them.
        /// </summary>
        public const string DatesTimesFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
