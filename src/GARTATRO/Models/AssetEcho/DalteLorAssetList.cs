using System.Collections.Generic;

namespace GARTATRO.Models.AssetEcho
{
    /// <summary>
    /// One page of the agent assets list (Echo.GetAllAssets): the page's assets, how many match in
    /// all, and the sort column, order and page it was asked for.
    /// </summary>
    public class DalteLorAssetList
    {
        public List<DalteLorAsset> Assets { get; set; }
        public int Total { get; set; }
        public int Sort { get; set; }
        public string Order { get; set; }
        public int Page { get; set; }

        public DalteLorAssetList(List<DalteLorAsset> assets, int total, int sort, string order, int page)
        {
            Assets = assets;
            Total = total;
            Sort = sort;
            Order = order;
            Page = page;
        }
    }
}
