namespace Ralvorix.Echo.Client.BL.Scanning.WMIInfo
{
    /// <summary>
    /// Placeholder text that firmware leaves in unset hardware fields; the scan removes it.
    /// </summary>
    public static class ReservedStringSearch
    {
        public const string DefaultValue = "To Be Filled By O.E.M.";
    }
}
