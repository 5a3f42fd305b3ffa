namespace GARTATRO.Models.Citrix
{
    /// <summary>A kind of extra information the scan keeps for a XenServer host (tsysCitrixHostExtraInfoTypes), a sub page of the asset menu.</summary>
    public class CitrixHostExtraInfoType
    {
        public int InfoTypeId { get; set; }
        public string Name { get; set; }
        public string ExtraInfoTypeIcon16 { get; set; }
    }
}
