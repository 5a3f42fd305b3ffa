namespace GARTATRO.Models
{
    /// <summary>The DalteLor relay's settings (the one row of tblDalteLorRelayConfig).</summary>
    public class DalteLorRelayConfig
    {
        public bool Enabled { get; set; }
        public string ServerName { get; set; }
        public string RelayErrorMessage { get; set; }
        public bool RequestValidation { get; set; }
        public bool RequestOverride { get; set; }
        public bool OverrideAvailable { get; set; }
    }
}
