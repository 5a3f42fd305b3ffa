/*
 * Lists the security groups of the AWS instance tied to the request's assetId, resolving asset to
 * instance id first, and fetches the cached License.
 */
using System;
using System.Collections.Generic;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Models.AWS;

public partial class Asset_Aws_SecurityGroups : System.Web.UI.Page
{
    public List<AwsInstanceSecurityGroup> InstanceSecurityGroups;
    public License Licence;

    /// <summary>
    /// A missing or non-integer assetId makes int.Parse throw before any lookup runs.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        var c = new AwsController(new AwsRepository());

        // get assetid
        var assetId = int.Parse(Request["assetId"]);
        var awsInstanceId = c.GetAwsInstanceByAwsAssetId(assetId).AwsInstanceId;

        InstanceSecurityGroups = c.GetAwsInstanceSecurityGroupsByAwsInstanceId(awsInstanceId);
        Licence = (License)CacheController.GetFromCache(CacheItem.License);
    }
}
