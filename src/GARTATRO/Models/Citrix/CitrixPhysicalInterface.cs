namespace GARTATRO.Models.Citrix
{
    /// <summary>A host's physical network interface (tblCitrixPhysicalInterface).</summary>
    public class CitrixPhysicalInterface
    {
        public int PhysicalInterfaceId { get; set; }
        public int HostId { get; set; }
    }
}
