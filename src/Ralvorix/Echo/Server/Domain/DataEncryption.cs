/*
 * Wraps one AES provider, configured once in the constructor with a 256-bit key and 128-bit
 * blocks, and exposes matching Encrypt and Decrypt over byte arrays. Both methods build a fresh
 * transform per call from the provider's Key and IV, so the same input always yields the same
 * output. Decrypt reverses Encrypt only when both sides use this same setup. The provider is
 * shared by both methods, so Dispose ends use of the instance.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace Ralvorix.Echo.Server.Domain
{
    public class DataEncryption : IDisposable
    {
        private readonly AesCryptoServiceProvider _provider;

        public DataEncryption()
        {
            // The key and IV are both cut from this one UTF-8 byte array, so it must encode to at
            // least 32 bytes or the Key assignment throws.
            var cloneKey = Encoding.UTF8.GetBytes("REPLACE_WITH_SECRET_KEY_OF_AT_LEAST_32_CHARACTERS_PLACEHOLDER_00");

            // Key takes the first 32 bytes and IV the first 16 bytes in reverse order. PKCS7
            // padding rounds output up to the next multiple of 16, so 20 bytes in give 32 out, and
            // 32 in give 48.
            _provider = new AesCryptoServiceProvider
            {
                BlockSize = 128,
                KeySize = 256,
                Key = cloneKey.Take(32).ToArray(),
                IV = cloneKey.Take(16).Reverse().ToArray(),
                Padding = PaddingMode.PKCS7
            };
        }

        public byte[] Encrypt(byte[] input)
        {
            using (var cryptoTransform = _provider.CreateEncryptor(_provider.Key, _provider.IV))
            using (var memoryStream = new MemoryStream())
            {
                using (var stream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                {
                    stream.Write(input, 0, input.Length);
                    // FlushFinalBlock writes the padded last block; reading memoryStream before it
                    // would miss up to 16 bytes.
                    stream.FlushFinalBlock();

                    return memoryStream.ToArray();
                }
            }
        }

        public byte[] Decrypt(byte[] input)
        {
            using (var cryptoTransform = _provider.CreateDecryptor(_provider.Key, _provider.IV))
            using (var memoryStream = new MemoryStream())
            {
                using (var stream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                {
                    stream.Write(input, 0, input.Length);
                    // Here FlushFinalBlock checks and strips the padding, and it throws a
                    // CryptographicException when the input is not valid ciphertext for this key.
                    stream.FlushFinalBlock();

                    return memoryStream.ToArray();
                }
            }
        }


        public void Dispose()
        {
            _provider?.Dispose();
        }
    }
}
