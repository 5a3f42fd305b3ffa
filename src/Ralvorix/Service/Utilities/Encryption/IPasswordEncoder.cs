/*
 * Encodes passwords; decoding also takes a nullable key hash.
 */
namespace Ralvorix.Service.Utilities.Encryption
{
    public interface IPasswordEncoder
    {
        string EncodePassword(string password);
        string DecodePassword(string encoded, int? keyHash);
    }
}
