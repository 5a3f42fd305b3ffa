namespace GARTATRO.Models
{
    /// <summary>An OID key scanned on an asset (tblOIDKeys: AssetID, OID, Value).</summary>
    public class OIDKey
    {
        public string OID { get; set; }
        public string Value { get; set; }
    }
}
