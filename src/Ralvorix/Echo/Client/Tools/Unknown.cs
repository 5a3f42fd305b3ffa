namespace Ralvorix.Echo.Client.Tools
{
    /// <summary>
    /// The text a scanned field holds until its value is read.
    /// </summary>
    public static class Unknown
    {
        public const string Value = "Unknown";
    }
}
