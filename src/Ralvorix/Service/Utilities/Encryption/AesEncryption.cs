/*
 * Encodes a password as a base64 string holding a fresh random 16-byte IV followed by the AES
 * ciphertext of the text, and decodes that layout back using the key given at construction.
 * DecodePassword first requires the caller's keyHash to equal the stored one, then splits the IV
 * from the ciphertext and hands both to the private decryption path. The public helper swallows
 * decryption failures and returns an empty string, and the private overload turns that empty
 * result into an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Ralvorix.Service.Utilities.Encryption
{
    public class AesEncryption : IPasswordEncoder
    {
        private readonly byte[] key;
        private readonly int keyHash;

        public AesEncryption(byte[] key, int keyHash)
        {
            this.key = key;
            this.keyHash = keyHash;
        }
        private static byte[] EncryptUsingPadding(string toEncrypt, byte[] iv, byte[] key)
        {
            if (toEncrypt == null)
            {
                throw new ArgumentNullException("toEncrypt");
            }

            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }

            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }

            byte[] encrypted;
            using (Aes aes = new AesCryptoServiceProvider())
            {
                aes.Key = key;
                aes.IV = iv;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            // Text is written through a StreamWriter with its default UTF-8
                            // encoding; disposing the writer closes the crypto stream, which
                            // writes the final padded block before the bytes are read.
                            swEncrypt.Write(toEncrypt);
                        }
                        // ToArray still works after the memory stream is closed, which is why it
                        // can run after the inner using block ends.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        private static String DecryptUsingPadding(byte[] encrypted, byte[] key, byte[] iv)
        {
            if (encrypted == null || encrypted.Length == 0)
            {
                throw new ArgumentNullException("encrypted");
            }

            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }

            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }

            String decrypted;
            using (Aes aes = new AesCryptoServiceProvider())
            {
                aes.Key = key;
                aes.IV = iv;
                decrypted = DecryptUsingPadding(encrypted, aes, PaddingMode.PKCS7);
                // An empty result is how the public helper signals failure, so a plaintext that
                // really is empty is reported as a failure too.
                if (decrypted == String.Empty)
                {
                    throw new Exception("Failed to decrypt the credentials");
                }
            }
            return decrypted;
        }

        /// <summary>
        /// Any exception from the transform or the reader, such as bad padding caused by a wrong
        /// key, is caught, and String.Empty is returned instead.
        /// </summary>
        public static string DecryptUsingPadding(byte[] encrypted, Aes aes, PaddingMode paddingMode)
        {
            string decrypted = String.Empty;

            try
            {
                aes.Padding = paddingMode;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                using (MemoryStream msDecrypt = new MemoryStream(encrypted))
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                {
                    decrypted = srDecrypt.ReadToEnd();
                }
            }
            catch (System.Exception)
            {
            }

            return decrypted;
        }

        #region IPasswordEncoder Members

        public string EncodePassword(string password)
        {
            byte[] iv = new byte[16];
            using (var randomNumberGenerator = new RNGCryptoServiceProvider())
            {
                randomNumberGenerator.GetBytes(iv);
            }

            byte[] encoded = EncryptUsingPadding(password, iv, key);
            List<byte> base64Encoded = new List<byte>();
            base64Encoded.AddRange(iv);
            base64Encoded.AddRange(encoded);
            // For a five-character password the ciphertext is one 16-byte block, so 32 bytes reach
            // Convert and the result has 44 characters.
            return Convert.ToBase64String(base64Encoded.ToArray());
        }

        public string DecodePassword(string encoded, int? keyHash)
        {
            if (string.IsNullOrEmpty(encoded))
            {
                return string.Empty;
            }

            // The stored int is compared with a nullable int, so a null keyHash never matches and
            // always throws.
            if (this.keyHash != keyHash)
            {
                throw new Exception("Decryption keyHash do not match. Expected: " + keyHash);
            }

            byte[] data = Convert.FromBase64String(encoded);
            byte[] iv = new byte[16];

            if (data.Length < iv.Length)
            {
                throw new ArgumentException("Encrypted data length is to small to contain a valid base64 encoded password.");
            }

            Array.Copy(data, iv, iv.Length);

            // Exactly 16 bytes passes the length check but leaves no ciphertext, which the private
            // decryption overload rejects with ArgumentNullException.
            byte[] base64Encoded = new byte[data.Length - iv.Length];
            Array.Copy(data, iv.Length, base64Encoded, 0, base64Encoded.Length);

            return DecryptUsingPadding(base64Encoded, key, iv);
        }

        #endregion
    }
}
