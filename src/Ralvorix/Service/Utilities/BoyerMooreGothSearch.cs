/*
 * Finds the first occurrence of a byte pattern in a byte array and returns its start index, or -1.
 * A one-byte pattern is found by a plain scan. Longer patterns use the failure table from
 * CreateLookupTable, so after a mismatch, matching resumes from the longest matched prefix that is
 * also a suffix instead of rescanning. An empty pattern throws IndexOutOfRangeException while the
 * table is built.
 */
namespace Ralvorix.Service.Utilities
{
    /// <summary>
    /// Sub-array search that uses a prefix lookup table to skip over partial matches.
    /// </summary>
    internal sealed class BoyerMooreGothSearch
    {
        /// <summary>
        /// Returns the index of the target within the source.
        /// </summary>
        /// <param name="sourceBytes">The source.</param>
        /// <param name="searchBytes">The target.</param>
        /// <returns>The index.</returns>
        public static int GetIndexOf(byte[] sourceBytes, byte[] searchBytes)
        {
            // Short-cut the easy case.
            bool isSearchingASingleCharacter = searchBytes.Length == 1;
            if (isSearchingASingleCharacter)
            {
                for (int i = 0; i < sourceBytes.Length; i++)
                {
                    if (sourceBytes[i] == searchBytes[0])
                    {
                        return i;
                    }
                }
                return -1;
            }
            int matchBaseIndex = 0;
            int offsetIndex = 0;
            int[] lookup = CreateLookupTable(searchBytes);
            while (matchBaseIndex + offsetIndex < sourceBytes.Length)
            {
                if (searchBytes[offsetIndex] == sourceBytes[matchBaseIndex + offsetIndex])
                {
                    bool hasBeenFound = offsetIndex == searchBytes.Length - 1;
                    if (hasBeenFound)
                    {
                        return matchBaseIndex;
                    }
                    offsetIndex++;
                }
                else
                {
                    // Slides the match start so the border of the matched part stays aligned.
                    // Example: pattern ABAC (table -1,0,0,1) in ABABAC mismatches at offset 3, so
                    // base becomes 0+3-1=2 and offset becomes 1, and the match is then found at
                    // index 2. At offset 0, the -1 entry advances base by one.
                    matchBaseIndex = matchBaseIndex + offsetIndex - lookup[offsetIndex];
                    offsetIndex = lookup[offsetIndex] > -1 ? lookup[offsetIndex] : 0;
                }
            }
            return -1;
        }
        private static int[] CreateLookupTable(byte[] searchBytes)
        {
            // lookup[i] is the length of the longest proper prefix of the first i pattern bytes
            // that is also their suffix; lookup[0] is the -1 sentinel.
            int[] lookup = new int[searchBytes.Length];
            int position = 2;
            int cnd = 0;
            lookup[0] = -1;
            lookup[1] = 0;
            while (position < searchBytes.Length)
            {
                if (searchBytes[position - 1] == searchBytes[cnd])
                {
                    cnd++;
                    lookup[position] = cnd;
                    position++;
                }
                else
                {
                    bool canReset = cnd > 0;
                    if (canReset)
                    {
                        // Falls back to a shorter border and tries again without moving position.
                        cnd = lookup[cnd];
                    }
                    else
                    {
                        lookup[position] = 0;
                        position++;
                    }
                }
            }
            return lookup;
        }
    }
}
