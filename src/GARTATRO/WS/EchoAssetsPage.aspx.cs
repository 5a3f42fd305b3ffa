using System;
using System.Web.UI;
using GARTATRO.Models.AssetEcho;
using GARTATRO.WS.Exclude;

namespace GARTATRO.WS
{
    /// <summary>
    /// Scanning/Echo/Assets.aspx: the assets that report through the agent, one page of
    /// Echo.GetAllAssets as the request's s1…s12, sort, order, top and page ask, with its message.
    /// </summary>
    public class EchoAssetsPage : Page
    {
        protected DalteLorAssetList Assets;
        protected string Message = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            Assets = Echo.GetAllAssets(out Message);
        }
    }

    /// <summary>Scanning/Echo/AssetsJson.aspx: the same page of Echo.GetAllAssets as JSON, its message as the error.</summary>
    public class EchoAssetsJsonPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string message;
            var returnObject = new JsReturnObject { ReturnValue = Echo.GetAllAssets(out message) };
            returnObject.Error = message != "";
            returnObject.Emsg = message;
            Response.ContentType = "application/json";
            Response.Write(returnObject.GetJson());
        }
    }
}
