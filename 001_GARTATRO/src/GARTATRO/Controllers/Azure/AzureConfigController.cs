using System.Data;

namespace GARTATRO.Controllers.Azure
{
    /// <summary>The Azure scanning targets of the scanning servers and their schedules.</summary>
    public class AzureConfigController
    {
        /// <summary>The schedule row of a target; throws when there is none.</summary>
        public DataRow GetScheduleForAzureScanningTarget(int scanningTargetId)
        {
            return DB.ExecuteDataset(@"SELECT tsysScanSchedule.* FROM tsysScanSchedule INNER JOIN tsysAzureScanningTarget
                ON tsysAzureScanningTarget.ScheduleId = tsysScanSchedule.ScheduleId WHERE ScanningTargetId = @scanningtargetid",
                DB.NewDBParameter("@scanningtargetid", scanningTargetId)).Rows[0];
        }
    }
}
