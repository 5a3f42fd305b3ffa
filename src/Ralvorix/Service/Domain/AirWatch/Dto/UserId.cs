namespace Ralvorix.Service.Domain.AirWatch.Dto
{
    /// <summary>
    /// AirWatch's UserId as its API sends it.
    /// </summary>
    public class UserId
    {
    }
}
