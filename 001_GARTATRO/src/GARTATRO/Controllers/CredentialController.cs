using GARTATRO.DAL;

namespace GARTATRO.Controllers
{
    /// <summary>The scanning credentials.</summary>
    public class CredentialController
    {
        private readonly CredentialRepository _credentialRepository;

        public CredentialController(CredentialRepository credentialRepository)
        {
            _credentialRepository = credentialRepository;
        }
    }
}
