namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    /// <summary>
    /// AirWatch's AirWatchApplicationDto as its API sends it.
    /// </summary>
    public class AirWatchApplicationDto
    {
    }
}
