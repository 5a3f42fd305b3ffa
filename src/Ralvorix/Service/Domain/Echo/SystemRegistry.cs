namespace Ralvorix.Service.Domain.Echo
{
    /// <summary>
    /// A registry key the agent reads.
    /// </summary>
    public class SystemRegistry : EntityBase
    {
    }
}
