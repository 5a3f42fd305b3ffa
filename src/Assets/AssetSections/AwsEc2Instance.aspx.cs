/*
 * Loads one AWS instance, with its extras, for the asset given by the request's assetId, and
 * fetches the cached License beside it on every page load.
 */
using System;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Models.AWS;

namespace Assets.AssetSections
{
    public partial class Assets_AssetSections_AwsEc2Instance : System.Web.UI.Page
    {
        public AwsInstance AwsInstance;

        public License Licence;
        protected void Page_Load(object sender, EventArgs e)
        {
            // get assetid
            var assetId = int.Parse(Request["assetId"]);

            var c = new AwsController(new AwsRepository());

            AwsInstance = c.GetAwsInstanceAndExtrasByAwsAssetId(assetId, true, true, true, true, true, true, true, true, true);

            // The explicit cast yields null if the cache holds nothing for this item.
            Licence = (License)CacheController.GetFromCache(CacheItem.License);

        }
    }
}
