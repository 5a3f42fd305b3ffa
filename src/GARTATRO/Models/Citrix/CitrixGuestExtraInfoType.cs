namespace GARTATRO.Models.Citrix
{
    /// <summary>A kind of extra information the scan keeps for a XenServer guest (tsysCitrixGuestExtraInfoTypes), a sub page of the asset menu.</summary>
    public class CitrixGuestExtraInfoType
    {
        public int InfoTypeId { get; set; }
        public string Name { get; set; }
        public string ExtraInfoTypeIcon16 { get; set; }
    }
}
