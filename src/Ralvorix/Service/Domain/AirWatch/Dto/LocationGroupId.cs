namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    /// <summary>
    /// AirWatch's LocationGroupId as its API sends it.
    /// </summary>
    public class LocationGroupId
    {
    }
}
