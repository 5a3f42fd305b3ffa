namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    /// <summary>
    /// AirWatch's AirWatchDeviceDto as its API sends it.
    /// </summary>
    public class AirWatchDeviceDto
    {
    }
}
