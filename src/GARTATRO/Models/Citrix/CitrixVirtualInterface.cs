namespace GARTATRO.Models.Citrix
{
    /// <summary>A guest's virtual network interface (tblCitrixVirtualInterface).</summary>
    public class CitrixVirtualInterface
    {
        public int VirtualInterfaceId { get; set; }
        public int GuestId { get; set; }
    }
}
