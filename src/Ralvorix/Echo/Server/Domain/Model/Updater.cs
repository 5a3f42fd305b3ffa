/*
 * Entity carrying an update's version and hash text and its raw file bytes, with an Id from
 * EntityBase.
 */
namespace Ralvorix.Echo.Server.Domain.Model
{
    public class Updater : EntityBase
    {
        public Updater()
        {
        }

        public string Version { get; set; }

        public string Hash { get; set; }

        public byte[] FileContent { get; set; }
    }
}
