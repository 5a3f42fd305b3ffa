namespace GARTATRO
{
    /// <summary>Fixed values of the web console.</summary>
    public static class Constants
    {
        /// <summary>
        /// OIDs that the SNMP device mapping refuses: the roots of the OID tree down to the private
        /// enterprises arc, which every device's sysObjectID starts with.
        /// </summary>
        public static readonly string[] ReservedOIDs = { "1", "1.3", "1.3.6", "1.3.6.1", "1.3.6.1.4", "1.3.6.1.4.1" };
    }
}
