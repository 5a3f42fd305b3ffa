/*
 * A disposable encryptor that encrypts and decrypts both strings and byte arrays.
 */
using System;

namespace Ralvorix.Service.Utilities.Encryption
{
    public interface IDataEncryption : IDisposable
    {
        string Encrypt(string input);

        string Decrypt(string input);

        byte[] Encrypt(byte[] input);

        byte[] Decrypt(byte[] input);
    }
}
