/*
 * Stores one message text under an id, alongside a Hash string.
 */
namespace Ralvorix.Service.Domain
{
    public class NtlogMessage : IEntity
    {
        public int Id { get; set; }

        public string Hash { get; set; }

        public string Message { get; set; }
    }
}
