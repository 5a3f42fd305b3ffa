/*
 * Encrypts and decrypts bytes, or strings carried as base64 of their UTF-16 bytes, with one AES
 * provider configured once in the constructor. Each call creates its own transform from that
 * provider, so calls share only the key and IV. After Dispose releases the provider, no further
 * call may be made.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Ralvorix.Service.Utilities.Encryption
{
    public class DataEncryption : IDataEncryption, IDisposable
    {
        private readonly AesCryptoServiceProvider provider;
        private static readonly Encoding encoder = Encoding.Unicode;

        public DataEncryption()
            : this(encoder.GetBytes("DEMOKEY-DONOTUSEINPRODUCTION"))
        {
        }

        public DataEncryption(byte[] key)
        {
            // The key must hold at least 32 bytes; in UTF-16 that is 16 characters, since each
            // character takes two bytes.
            if (key.Length < 32)
            {
                throw new ArgumentException("Key must be longer then 16 characters", nameof(key));
            }

            // Only the first 32 bytes become the 256-bit key, and the first 16 bytes, reversed,
            // become the IV.
            provider = new AesCryptoServiceProvider
            {
                BlockSize = 128,
                KeySize = 256,
                Key = key.Take(32).ToArray(),
                IV = key.Take(16).Reverse().ToArray(),
                Padding = PaddingMode.PKCS7
            };
        }

        public string Encrypt(string input)
        {
            // Five characters give 10 bytes, which are padded to one 16-byte block, so the result
            // is 24 base64 characters.
            var output = Convert.ToBase64String(Encrypt(encoder.GetBytes(input)));
            return output;
        }

        public string Decrypt(string input)
        {
            var output = encoder.GetString(Decrypt(Convert.FromBase64String(input)));
            return output;
        }

        public byte[] Encrypt(byte[] input)
        {
            using (var encryptor = provider.CreateEncryptor(provider.Key, provider.IV))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        cs.Write(input, 0, input.Length);
                        cs.FlushFinalBlock();

                        return ms.ToArray();
                    }
                }
            }
        }

        public byte[] Decrypt(byte[] input)
        {
            using (var decryptor = provider.CreateDecryptor(provider.Key, provider.IV))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Decryption also writes through the crypto stream; FlushFinalBlock checks and
                    // strips the PKCS7 padding before the plain bytes are read.
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                    {
                        cs.Write(input, 0, input.Length);
                        cs.FlushFinalBlock();

                        return ms.ToArray();
                    }
                }
            }
        }

        public void Dispose()
        {
            provider?.Dispose();
        }
    }
}
