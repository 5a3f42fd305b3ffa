namespace Ralvorix.Service.Domain
{
    /// <summary>
    /// An asset that antivirus, user relations and Chrome OS devices belong to.
    /// </summary>
    public class Asset : IEntity
    {
        public int Id { get; set; }
    }
}
