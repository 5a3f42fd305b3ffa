/*
 * Computes SHA-1 digests of text, file contents or a stream. GetSHA1 yields 40 lowercase hex
 * digits, while GenerateHash and VerifyHash use hyphen-separated uppercase pairs. A GetSHA1 result
 * therefore never matches in VerifyHash. Failures give an empty string or false instead of an
 * exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Ralvorix.Echo.Client.Tools;

namespace Ralvorix.Echo.Client.SA
{
    public static class Hash
    {
        public static string GetSHA1(string text)
        {
            string hashString = string.Empty;
            SHA1CryptoServiceProvider algorithm = new SHA1CryptoServiceProvider();
            try
            {
                // ASCII encoding turns each non-ASCII character into '?', so texts that differ
                // only in such characters hash alike. A null text throws here, and the empty catch
                // then returns the empty string.
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);

                byte[] hash = algorithm.ComputeHash(bytes);

                foreach (byte x in hash)
                {
                    hashString += String.Format("{0:x2}", x);
                }
            }
            catch
            {
            }
            finally
            {
                algorithm.Dispose();
            }
            return hashString;
        }
        public static string GenerateHash(string filePath)
        {
            string hashString = string.Empty;
            SHA1CryptoServiceProvider algorithm = new SHA1CryptoServiceProvider();
            try
            {
                var bytes = File.ReadAllBytes(filePath);
                var hash = algorithm.ComputeHash(bytes);
                // BitConverter gives pairs such as "0A-1B-...", 59 characters for the 20-byte
                // digest.
                hashString = BitConverter.ToString(hash);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                algorithm.Dispose();
            }
            return hashString;
        }

        public static bool VerifyHash(MemoryStream dataStream, String hash)
        {
            if (String.IsNullOrEmpty(hash) || dataStream == null)
            {
                return false;
            }

            using (SHA1CryptoServiceProvider algorithm = new SHA1CryptoServiceProvider())
            {
                try
                {
                    // Hashing runs from the stream's current position, so the caller must rewind
                    // the stream first. The comparison is case-sensitive.
                    var resultHash = algorithm.ComputeHash(dataStream);
                    return BitConverter.ToString(resultHash).Equals(hash);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
