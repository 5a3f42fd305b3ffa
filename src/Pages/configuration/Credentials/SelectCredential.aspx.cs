/*
 * Page code-behind for choosing a credential, open to Sysadmin only. Page_Load checks the role,
 * then fills public fields for the page to read. These are the SelectLoad result, the IP scan
 * ranges, the AWS regions, and the Office 365, Azure and Intune scanning targets. The scan servers
 * come last, read through a cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using GARTATRO;
using GARTATRO.Enums;
using GARTATRO.CF;
using GARTATRO.Models.AWS;
using GARTATRO.Models.Azure;
using GARTATRO.Models.Intune;
using GARTATRO.Models.Office365;

public partial class Configuration_Credentials_SelectCredential : GARTATRO.NoViewStatePage
{
    public DataTable Result;
    public DataTable IPranges;
    public DataTable ScanServers;
    public List<AwsRegion> AwsRegions;
    public List<AwsScanningRegion> AwsScanningRegions;
    public List<Office365ScanningTarget> Office365ScanningTargets;
    public List<AzureScanningTarget> AzureScanningTargets;
    public List<IntuneScanningTarget> IntuneScanningTargets;


    protected void Page_Load(object sender, EventArgs e)
    {
        // Placed first so the Sysadmin permission check happens ahead of every database or
        // controller call below.
        GARTATRO.User.Current().CheckRoleRedirect(Permission.Sysadmin);
        
        this.Result = Credentialsactions.SelectLoad(sender, e);

        this.IPranges = DB.ExecuteDataset("SELECT Servername, Ipstart, Ipend, IprangeID FROM tsysIPScanRanges WHERE LEN(Ipstart) > 3 AND LEN(Ipend) > 3 ORDER BY CAST(SUBSTRING(tsysIPScanRanges.Ipstart, 1, CHARINDEX('.', tsysIPScanRanges.Ipstart) - 1) AS INT), CAST(SUBSTRING(tsysIPScanRanges.Ipstart, \n" +
            "                                             CHARINDEX('.', tsysIPScanRanges.Ipstart) + 1, CHARINDEX('.', SUBSTRING(tsysIPScanRanges.Ipstart, CHARINDEX('.', tsysIPScanRanges.Ipstart) + 1, \n" +
            "                                             LEN(tsysIPScanRanges.Ipstart))) - 1) AS INT)");

        this.AwsRegions = GARTATRO.Controllers.Aws.AwsConfigController.GetAllRegions();
        this.AwsScanningRegions = GARTATRO.Controllers.Aws.AwsConfigController.GetAllScanningRegions();

        this.Office365ScanningTargets = GARTATRO.Controllers.Office365.Office365ScanningTargetController.GetAllScanningTargets();

        this.AzureScanningTargets = new GARTATRO.Controllers.Azure.AzureConfigController().GetAllScanningTargets();

        this.IntuneScanningTargets = new GARTATRO.Controllers.Intune.IntuneConfigController().GetAllScanningTargets();

        // Unlike the other queries, this one goes through DB.GetDataFromCache under the key
        // "web60scanServers", so a load may reuse an earlier result.
        this.ScanServers = DB.GetDataFromCache(false, 30, "web60scanServers", "SELECT * FROM tsysASServers ORDER BY Servername");
    }
}
