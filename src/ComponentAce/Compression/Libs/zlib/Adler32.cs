/*
 * Computes the zlib Adler-32 checksum of a byte range, continuing from a previous value: s1 sums
 * the bytes and s2 sums the successive s1 values, both reduced modulo 65521 and packed with s2 in
 * the high 16 bits.
 */
namespace ComponentAce.Compression.Libs.zlib
{
	internal sealed class Adler32 
	{
		// largest prime smaller than 65536 
		private const int BASE = 65521;
		// NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1
		private const int NMAX = 5552;

		internal long adler32(long adler, byte[] buf, int index, int len)
		{
			if (buf == null)
			{
				// A null buffer yields 1, the starting Adler-32 value.
				return 1L;
			}

			long s1 = adler & 0xffff;
			long s2 = (adler >> 16) & 0xffff;
			int k;

			while (len > 0) 
			{
				// Capping chunks at NMAX keeps the sums in range until the modulo; len 6000 runs
				// as 5552 then 448.
				k = len < NMAX ? len : NMAX;
				len -= k;
				while (k >= 16)
				{
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					k -= 16;
				}
				if (k != 0)
				{
					do {
						s1 += (buf[index++]&0xff); s2+=s1;
					} while (--k != 0);
				}
				s1 %= BASE;
				s2 %= BASE;
			}
			return (s2 << 16) | s1;
		}
	}
}
