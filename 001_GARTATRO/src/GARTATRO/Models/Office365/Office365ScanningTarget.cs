namespace GARTATRO.Models.Office365
{
    /// <summary>An Office 365 scanning target of a scanning server (tsysO365ScanningTarget).</summary>
    public class Office365ScanningTarget
    {
    }
}
