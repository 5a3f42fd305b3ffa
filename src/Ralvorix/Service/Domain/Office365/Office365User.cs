namespace Ralvorix.Service.Domain.Office365
{
    /// <summary>
    /// A user an Office 365 licence is assigned to.
    /// </summary>
    public class Office365User : IEntity
    {
        public int Id { get; set; }
    }
}
