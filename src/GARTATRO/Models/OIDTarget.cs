namespace GARTATRO.Models
{
    /// <summary>An SNMP OID target, one row of the OID targets view.</summary>
    public class OIDTarget
    {
    }
}
