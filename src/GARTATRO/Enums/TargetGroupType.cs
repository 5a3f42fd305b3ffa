using System.ComponentModel;

namespace GARTATRO.Enums
{
    /// <summary>What a performance target scans: an asset group, the assets of a report, or chosen assets.</summary>
    public enum TargetGroupType
    {
        [Description("Asset group")]
        AssetGroup = 1,
        [Description("Report")]
        Report = 2,
        [Description("Assets")]
        AssetSelection = 3
    }
}
