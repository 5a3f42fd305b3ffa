using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GARTATRO.Controllers.Intune
{
    /// <summary>The Intune scanning containers (tenants) that the scanned Intune devices came from.</summary>
    public class IntuneConfigController
    {
        /// <summary>For each of these assets that is an Intune device, its container: asset id to container id.</summary>
        public Dictionary<int, int> GetContainerIdsFromAssetIds(List<int> assetIds)
        {
            var containers = new Dictionary<int, int>();
            if (assetIds == null || assetIds.Count == 0)
            {
                return containers;
            }

            var parameters = assetIds.Select((id, i) => DB.NewDBParameter("@a" + i, id)).ToArray();
            string sql = "SELECT AssetId, IntuneContainerId FROM tblIntuneDevice WHERE IntuneContainerId IS NOT NULL AND AssetId IN ("
                         + string.Join(", ", parameters.Select(p => p.ParameterName)) + ")";
            foreach (DataRow row in DB.ExecuteDataset(sql, parameters).Rows)
            {
                containers[Convert.ToInt32(row["AssetId"])] = Convert.ToInt32(row["IntuneContainerId"]);
            }

            return containers;
        }
    }
}
