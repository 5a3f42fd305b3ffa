/*
 * Supplies a static-key password encoder and a credential encoder. It also supplies a nullable int
 * hash, of the kind IPasswordEncoder.DecodePassword takes.
 */
using Ralvorix.Service.Utilities.Encryption;

namespace Ralvorix.Service.Utilities.Credentials
{
    public interface ICredentialEncryptionManager
    {
        IPasswordEncoder StaticKeyEncryption { get; }

        IPasswordEncoder CredentialEncryption { get; }

        int? CredentialEncryptionHash { get; }
    }
}
