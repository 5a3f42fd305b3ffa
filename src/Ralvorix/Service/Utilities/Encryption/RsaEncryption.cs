/*
 * Wraps RSA loaded from an XML key string and offers byte and string encryption, where strings
 * travel as base64 of their UTF-16 bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Ralvorix.Service.Utilities.Encryption
{
    public class RsaEncryption : IDisposable
    {
        private readonly RSACryptoServiceProvider rsa;
        private static readonly Encoding encoder = Encoding.Unicode;

        public RsaEncryption(string rsKeyXml)
        {
            rsa = new RSACryptoServiceProvider();

            // Decrypt needs the private key parameters in this XML; a public-only key supports
            // Encrypt alone.
            rsa.FromXmlString(rsKeyXml);
        }

        public string Encrypt(string input)
        {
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
            // False selects PKCS#1 v1.5 padding, which with a 2048-bit key limits input to 245
            // bytes, or 122 UTF-16 characters.
            var output = rsa.Encrypt(input, false);
            return output;
        }

        public byte[] Decrypt(byte[] input)
        {
            var output = rsa.Decrypt(input, false);
            return output;
        }

        public void Dispose()
        {
            rsa?.Dispose();
        }
    }
}
