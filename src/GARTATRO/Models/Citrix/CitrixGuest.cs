namespace GARTATRO.Models.Citrix
{
    /// <summary>A virtual machine of a XenServer host (tblCitrixGuest) and its asset.</summary>
    public class CitrixGuest
    {
        public int GuestId { get; set; }
        public int AssetId { get; set; }
        public int HostId { get; set; }
    }
}
