/*
 * Carries the reply to a relay access request: an Echoaccess flag, a message and a flag exposed as
 * Overwrite. All three start as false or null and are stored without checks.
 */
namespace Ralvorix.Echo.Server.Domain.Dto
{
    public class RelayAccessResponseDto
    {
        private bool _echoaccess;
        private string _message;
        private bool _override;

        public RelayAccessResponseDto()
        {
            
        }

        public bool Echoaccess
        {
            get { return _echoaccess; }
            set { _echoaccess = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public bool Overwrite
        {
            get { return _override; }
            set { _override = value; }
        }
    }
}
