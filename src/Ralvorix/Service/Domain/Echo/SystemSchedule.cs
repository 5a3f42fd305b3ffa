namespace Ralvorix.Service.Domain.Echo
{
    /// <summary>
    /// The schedule an agent group scans on.
    /// </summary>
    public class SystemSchedule : EntityBase
    {
    }
}
