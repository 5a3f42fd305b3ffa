using System.Linq;
using GARTATRO.Models.Exchange;

namespace GARTATRO.Controllers.Exchange
{
    /// <summary>The Exchange servers that the scan found on Windows assets.</summary>
    public static class ExchangeServerController
    {
        /// <summary>Null when no Exchange server was found on the asset.</summary>
        public static ExchangeServer GetServerByAssetId(int assetId)
        {
            return Utils.DataTableToList<ExchangeServer>(DB.ExecuteDataset("SELECT ExchangeServerId, AssetId FROM tblExchangeServer WHERE AssetId = @assetId",
                DB.NewDBParameter("@assetId", assetId))).FirstOrDefault();
        }
    }
}
