using System;

namespace Ralvorix.Service.Utilities.Encryption
{
    /// <summary>
    /// The licence key cipher. Its key material is not in the tree, so it reads no key: every key is
    /// refused with an exception, and the licence factory's own error path gives the unlicensed licence.
    /// </summary>
    public class XTeaEncryption : IPasswordEncoder
    {
        public XTeaEncryption(bool option)
        {
        }

        public string EncodePassword(string password)
        {
            throw new NotSupportedException("The licence key material is not available.");
        }

        public string DecodePassword(string encoded, int? keyHash)
        {
            throw new NotSupportedException("The licence key material is not available.");
        }
    }
}
