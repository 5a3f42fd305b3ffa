namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    /// <summary>
    /// AirWatch's ModelId as its API sends it.
    /// </summary>
    public class ModelId
    {
    }
}
