using GARTATRO.DAL;
using GARTATRO.Enums;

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

        /// <summary>Stores the credential (its password already encoded with the key of that hash); returns its CredID.</summary>
        public int AddCredential(string name, string username, string password, bool blank, CredentialType type, bool isGlobal, int? keyHash, string applicationId)
        {
            return _credentialRepository.AddCredential(name, username, password, blank, type, isGlobal, keyHash, applicationId);
        }

        public void DeleteCredential(int credId)
        {
            _credentialRepository.DeleteCredential(credId);
        }
    }
}
