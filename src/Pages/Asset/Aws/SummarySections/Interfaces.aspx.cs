/*
 * Lists the network interfaces of the AWS instance tied to the request's assetId and fetches the
 * cached License on each page load.
 */
using System;
using System.Collections.Generic;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Models.AWS;

public partial class Asset_Aws_Interfaces : System.Web.UI.Page
{
    public List<AwsNetworkInterface> Interfaces;
    public License Licence;

    protected void Page_Load(object sender, EventArgs e)
    {
        var c = new AwsController(new AwsRepository());

        // get assetid
        var assetId = int.Parse(Request["assetId"]);
        // The interface lookup takes AwsInstanceId, not the asset id, so this mapping step must
        // come first.
        var awsInstanceId = c.GetAwsInstanceByAwsAssetId(assetId).AwsInstanceId;

        Interfaces = c.GetAwsNetworkInterfacesByAwsInstanceId(awsInstanceId);
        Licence = (License)CacheController.GetFromCache(CacheItem.License);

    }
}
