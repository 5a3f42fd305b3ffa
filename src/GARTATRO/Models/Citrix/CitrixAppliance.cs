namespace GARTATRO.Models.Citrix
{
    /// <summary>A virtual appliance of a pool (tblCitrixAppliance).</summary>
    public class CitrixAppliance
    {
        public int ApplianceId { get; set; }
        public int PoolId { get; set; }
    }
}
