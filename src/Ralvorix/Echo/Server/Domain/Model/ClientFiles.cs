/*
 * Pairs one Client with one Updater so both travel as a single object; the constructor sets
 * neither, so either may be null.
 */
namespace Ralvorix.Echo.Server.Domain.Model
{
    public class ClientFiles
    {
        private Client _client;
        private Updater _updater;

        public ClientFiles()
        {

        }

        public Client Client
        {
            get { return _client; }
            set { _client = value; }
        }

        public Updater Updater
        {
            get { return _updater; }
            set { _updater = value; }
        }
    }
}
