using System.Collections.Generic;
using System.Data;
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
    }
}
