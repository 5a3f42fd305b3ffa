using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Models.Intune;

namespace GARTATRO.Controllers.Intune
{
    /// <summary>The Intune scanning targets of the scanning servers and their schedules.</summary>
    public class IntuneConfigController
    {
        public List<IntuneScanningTarget> GetAllScanningTargets(string servername)
        {
            return Utils.DataTableToList<IntuneScanningTarget>(DB.ExecuteDataset(
                "SELECT * FROM tsysIntuneScanningTarget WHERE Servername = @servername",
                DB.NewDBParameter("@servername", servername)));
        }

        /// <summary>The schedule row of a target; throws when there is none.</summary>
        public DataRow GetScheduleForScanningTarget(int scanningTargetId)
        {
            return DB.ExecuteDataset(@"SELECT tsysScanSchedule.* FROM tsysScanSchedule INNER JOIN tsysIntuneScanningTarget
                ON tsysIntuneScanningTarget.ScheduleId = tsysScanSchedule.ScheduleId WHERE ScanningTargetId = @scanningtargetid",
                DB.NewDBParameter("@scanningtargetid", scanningTargetId)).Rows[0];
        }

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
