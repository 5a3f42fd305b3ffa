/*
 * Converts between byte arrays and strings or integers in big-endian order, with the most
 * significant byte first. Strings map one byte to one char code, so only codes 0 to 255 survive a
 * round trip. Integer readers need the array to hold start plus the type's width in bytes.
 */
using System.Linq;
using System.Text;

namespace Ralvorix.Service.Utilities.Converters
{
    public class BigEndianBitConverter
    {
        public static string StringFromBytes(byte[] bytes)
        {
            return StringFromBytes(bytes, 0, bytes.Length);
        }

        public static string StringFromBytes(byte[] bytes, int start, int length)
        {
            var sb = new StringBuilder();
            for (int i = start; i < start + length; i++)
            {
                // Each byte becomes the char with the same code; for example, 65 gives 'A'.
                sb.Append((char)bytes[i]);
            }
            return sb.ToString();
        }

        public static byte[] BytesFromString(string s)
        {
            // Each char keeps only its low 8 bits, so a code above 255 loses its high byte.
            return s.Select(p => (byte) p).ToArray();
        }

        /// <summary>
        /// Shifts in one byte at a time, first byte highest. {0x00, 0x00, 0x01, 0x02} gives 258,
        /// and {0xFF, 0xFF, 0xFF, 0xFE} gives -2 because the top bit lands in the sign.
        /// </summary>
        public static int ToInt(byte[] bytes, int start = 0)
        {
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                value <<= 8;
                value |= bytes[i + start];
            }

            return value;
        }

        /// <summary>
        /// Fills the array from the last index backwards, taking the low byte each time, so 258
        /// gives {0x00, 0x00, 0x01, 0x02}. The sign-extending shift makes no difference because
        /// only four bytes are kept.
        /// </summary>
        public static byte[] GetBytes(int value)
        {
            var bytesNr = 4;
            var bytes = new byte[bytesNr];

            for (int i = bytesNr - 1; i >= 0; i--)
            {
                bytes[i] = (byte)value;
                value >>= 8;
            }

            return bytes;
        }

        public static uint ToUInt(byte[] bytes, int start = 0)
        {
            uint value = 0;
            for (int i = 0; i < 4; i++)
            {
                value <<= 8;
                value |= bytes[i + start];
            }

            return value;
        }

        public static byte[] GetBytes(uint value)
        {
            var bytesNr = 4;
            var bytes = new byte[bytesNr];

            for (int i = bytesNr - 1; i >= 0; i--)
            {
                bytes[i] = (byte)value;
                value >>= 8;
            }

            return bytes;
        }

        /// <summary>
        /// A null array yields 0 instead of throwing. Bytes are still combined most significant
        /// first, so {0x80, 0x00} gives -32768.
        /// </summary>
        public static short ToShort(byte[] bytes, int start = 0)
        {
            short value = 0;
            for (int i = 0; i < 2; i++)
            {
                value <<= 8;
                if (bytes != null)
                {
                    value |= bytes[i + start];
                }
            }
            
            return value;
        }

        public static byte[] GetBytes(short value)
        {
            var bytesNr = 2;
            var bytes = new byte[bytesNr];

            for (int i = bytesNr - 1; i >= 0; i--)
            {
                bytes[i] = (byte)value;
                value >>= 8;
            }

            return bytes;
        }

        /// <summary>
        /// Same big-endian order over two bytes: {0x01, 0x02} gives 258.
        /// </summary>
        public static ushort ToUShort(byte[] bytes, int start = 0)
        {
            ushort value = 0;
            for (int i = 0; i < 2; i++)
            {
                value <<= 8;
                value |= bytes[i + start];
            }

            return value;
        }

        public static byte[] GetBytes(ushort value)
        {
            var bytesNr = 2;
            var bytes = new byte[bytesNr];

            for (int i = bytesNr - 1; i >= 0; i--)
            {
                bytes[i] = (byte)value;
                value >>= 8;
            }

            return bytes;
        }
    }
}
