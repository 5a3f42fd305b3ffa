using System.Collections.Generic;
using GARTATRO.Models.Powershell;

namespace GARTATRO.Controllers.Powershell
{
    /// <summary>The PowerShell scripts whose results the scan stored for an asset.</summary>
    public static class PowershellResultController
    {
        /// <summary>The definitions with a result for this asset, by name.</summary>
        public static List<PowershellDefinition> GetResultsByAssetId(int assetId)
        {
            return Utils.DataTableToList<PowershellDefinition>(DB.ExecuteDataset(
                "SELECT DISTINCT tsysPowershellDefinitions.PowershellDefinitionId, tsysPowershellDefinitions.Name FROM tsysPowershellDefinitions INNER JOIN tblPowershellResults " +
                "ON tblPowershellResults.PowershellDefinitionId = tsysPowershellDefinitions.PowershellDefinitionId WHERE tblPowershellResults.AssetId = @assetId ORDER BY tsysPowershellDefinitions.Name",
                DB.NewDBParameter("@assetId", assetId)));
        }
    }
}
