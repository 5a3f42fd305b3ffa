/*
 * Computes a 32-bit FNV-1a hash over a string's chars; null gives 0, an empty string the offset
 * basis.
 */
using System;

internal sealed class StringHasher {
    internal static uint ComputeStringHash(String s) {
        uint hash = 0U;
        if (s != null) {
            hash = 2166136261U;

            for (Int32 index = 0; index < s.Length; index++) {
                hash = (uint)((s[index] ^ hash) * 16777619U);
            }
        }

        return hash;
    }
}
