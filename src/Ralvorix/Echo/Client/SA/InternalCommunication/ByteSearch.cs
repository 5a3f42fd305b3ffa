/*
 * Naive byte-pattern search that compares each start position byte by byte, costing up to haystack
 * length times needle length.
 */
namespace Ralvorix.Echo.Client.SA.InternalCommunication
{
    public static class ByteSearch
    {
        /// <summary>
        /// Index of the first occurrence of needle in haystack, or -1.
        /// </summary>
        public static int IndexOf(byte[] haystack, byte[] needle)
        {
            // An empty needle matches at 0. A needle longer than the haystack skips the loop and
            // gives -1.
            for (int i = 0; i <= haystack.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j])
                {
                    j++;
                }
                if (j == needle.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
