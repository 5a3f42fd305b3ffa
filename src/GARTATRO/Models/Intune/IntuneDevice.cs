namespace GARTATRO.Models.Intune
{
    /// <summary>A device scanned through Intune (tblIntuneDevice) and its asset.</summary>
    public class IntuneDevice
    {
        public int Id { get; set; }
        public int AssetId { get; set; }
    }
}
