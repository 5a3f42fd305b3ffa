namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    /// <summary>
    /// AirWatch's DeviceMCC as its API sends it.
    /// </summary>
    public class DeviceMCC
    {
    }
}
