namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    /// <summary>
    /// AirWatch's DeviceNetworkInfo as its API sends it.
    /// </summary>
    public class DeviceNetworkInfo
    {
    }
}
