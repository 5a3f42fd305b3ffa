using Ralvorix.Service.Utilities.Encryption;

namespace GARTATRO.CF
{
    /// <summary>The web's credential password encoder: the library's AesEncryption under the web's name.</summary>
    public class PasswordEncryption : AesEncryption
    {
        public PasswordEncryption(byte[] key, int keyHash) : base(key, keyHash)
        {
        }
    }
}
