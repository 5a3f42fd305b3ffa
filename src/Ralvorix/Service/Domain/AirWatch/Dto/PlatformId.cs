namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    /// <summary>
    /// AirWatch's PlatformId as its API sends it.
    /// </summary>
    public class PlatformId
    {
    }
}
