/*
 * Loads the key file under App_Data, or creates it if missing, and builds one PasswordEncryption
 * from it. A hash of the key goes with that object. Because the constructor runs the load, both
 * properties are set as soon as an instance exists.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Ralvorix.Service.Utilities.Credentials;
using Ralvorix.Service.Utilities.Encryption;

namespace GARTATRO.CF
{
    /// <summary>
    /// The key that stored credential passwords are encrypted with (the library's
    /// ICredentialEncryptionManager). The key is kept in App_Data/CredentialKey.bin, made on first
    /// use; its hash marks which key a stored password was encrypted with.
    /// </summary>
    public class CredentialEncryption : ICredentialEncryptionManager
    {
        public CredentialEncryption()
        {
            LoadCredentialEncryptionKey();
        }

        public PasswordEncryption CredentialEncryptionAlgorithm { get; private set; }
        public int? credentialEncryptionHash { get; private set; }

        /// <summary>
        /// All interface members read these two properties. Static-key and credential encryption
        /// therefore share one object and one key.
        /// </summary>
        IPasswordEncoder ICredentialEncryptionManager.StaticKeyEncryption => CredentialEncryptionAlgorithm;
        IPasswordEncoder ICredentialEncryptionManager.CredentialEncryption => CredentialEncryptionAlgorithm;
        int? ICredentialEncryptionManager.CredentialEncryptionHash => credentialEncryptionHash;

        public void LoadCredentialEncryptionKey()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "CredentialKey.bin");
            if (!File.Exists(file))
            {
                // Runs only when the file is absent. An existing file is read as it stands,
                // whatever its length.
                var newKey = new byte[32];
                using (var random = RandomNumberGenerator.Create())
                    random.GetBytes(newKey);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, newKey);
            }
            byte[] key = File.ReadAllBytes(file);
            using (var sha = SHA256.Create())
                credentialEncryptionHash = BitConverter.ToInt32(sha.ComputeHash(key), 0);
            CredentialEncryptionAlgorithm = new PasswordEncryption(key, credentialEncryptionHash.Value);
        }
    }
}
