namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    /// <summary>
    /// AirWatch's EasIds as its API sends it.
    /// </summary>
    public class EasIds
    {
    }
}
