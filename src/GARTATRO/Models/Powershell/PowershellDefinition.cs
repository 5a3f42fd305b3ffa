namespace GARTATRO.Models.Powershell
{
    /// <summary>A PowerShell script definition (tsysPowershellDefinitions) that has a result for an asset (tblPowershellResults).</summary>
    public class PowershellDefinition
    {
        public int PowershellDefinitionId { get; set; }
        public string Name { get; set; }
    }
}
