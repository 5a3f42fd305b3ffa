/*
 * Lists the volumes of the AWS instance tied to the request's assetId and fetches the cached
 * License on each page load.
 */
using System;
using System.Collections.Generic;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Models.AWS;

public partial class Asset_Aws_Volumes : System.Web.UI.Page
{
    public List<AwsVolume> Volumes;
    public License Licence;

    protected void Page_Load(object sender, EventArgs e)
    {
        var c = new AwsController(new AwsRepository());

        // get assetid
        var assetId = int.Parse(Request["assetId"]);
        // Volumes are keyed by AwsInstanceId, so the asset id must be mapped to it before the
        // volume query.
        var awsInstanceId = c.GetAwsInstanceByAwsAssetId(assetId).AwsInstanceId;

        Volumes = c.GetAwsVolumesByAwsInstanceId(awsInstanceId);
        Licence = (License)CacheController.GetFromCache(CacheItem.License);
    }
}
