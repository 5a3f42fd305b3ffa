namespace GARTATRO.Models
{
    /// <summary>A weekly or recurring scan schedule as the scanning pages post it; the scanning library's schedule.</summary>
    public class ScanSchedule : Ralvorix.Service.Domain.ScanSchedule
    {
    }
}
