/*
 * Loads the AWS container for the request's assetId, passing true for all eleven boolean
 * arguments, and fetches the cached License on each page load.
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
    public partial class Assets_AssetSections_AwsEc2VPC : System.Web.UI.Page
    {
        public AwsContainer AwsContainer;
        public License License;

        /// <summary>
        /// A missing or non-integer assetId makes int.Parse throw before any data is read.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // get assetid
            var assetId = int.Parse(Request["assetId"]);

            var c = new AwsController(new AwsRepository());
            AwsContainer = c.GetAwsContainerByAssetId(assetId, true, true, true, true, true, true,
                true, true, true, true, true);

            License = (License)CacheController.GetFromCache(CacheItem.License);
        }
    }
}
