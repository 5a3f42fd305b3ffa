using System.ComponentModel;

namespace GARTATRO.Enums
{
    /// <summary>
    /// The kinds of scanning target of a scanning server, as the scanning pages post them ("ScanningTarget", "type");
    /// the description is the name the targets table shows.
    /// </summary>
    public enum ScanningTargetType
    {
        [Description("Active Directory Domain")] ADDomain = 1,
        [Description("Workgroup")] Workgroup = 2,
        [Description("IP Range")] IPRange = 3,
        [Description("Asset Group")] AssetGroup = 4,
        [Description("Asset Type")] AssetType = 5,
        [Description("Asset Report")] Report = 6,
        [Description("Windows Computer")] WindowsComputer = 7,
        [Description("Active Directory Computer Path")] ADComputerPath = 8,
        [Description("Active Directory User Path")] ADUserOrGroupPath = 9,
        [Description("Windows Computer (Eventlog only)")] WindowsComputerEventlog = 10,
        [Description("Active Directory Path (Eventlog only)")] ADPathEventlog = 11,
        [Description("AWS Region")] AwsRegion = 12,
        [Description("Office 365")] Office365 = 13,
        [Description("Azure")] Azure = 14,
        [Description("Intune")] Intune = 15
    }
}
