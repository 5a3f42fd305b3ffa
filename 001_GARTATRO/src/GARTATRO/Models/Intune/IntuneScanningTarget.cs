namespace GARTATRO.Models.Intune
{
    /// <summary>An Intune scanning target of a scanning server (tsysIntuneScanningTarget).</summary>
    public class IntuneScanningTarget
    {
    }
}
