namespace Ralvorix.Service.Domain.Echo
{
    /// <summary>
    /// Base of the agent domain entities: every new entity gets a fresh random Id (as the agent server's own EntityBase).
    /// </summary>
    public class EntityBase
    {
        public EntityBase()
        {
            Id = System.Guid.NewGuid();
        }

        public System.Guid Id { get; set; }
    }
}
