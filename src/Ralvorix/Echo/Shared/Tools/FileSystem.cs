/*
 * Reads and writes whole files and compresses data with GZip in a custom framing. Zip compresses
 * bytes, or UTF-16 text, and appends the original length as four trailing bytes. UnZip reads that
 * trailer back to bound and verify decompression, so it expects buffers framed by Zip. The GZip
 * overloads wrap Zip but return null instead of compressing null or blank input.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Ralvorix.Echo.Shared.Tools
{
    public class FileSystem : IFileSystem
    {
        public FileSystem()
        {

        }
        /// <summary>
        /// Returns null instead of throwing when the file does not exist.
        /// </summary>
        public byte[] GetFile(string path)
        {
            byte[] result = null;
            if (File.Exists(path))
            {
                result = File.ReadAllBytes(path);
            }
            return result;
        }

        public byte[] GetFile(string path, string fileName)
        {
            byte[] result = null;
            string p = Path.Combine(path, fileName);

            if (File.Exists(p))
            {
                result = File.ReadAllBytes(p);
            }
            return result;
        }

        /// <summary>
        /// Creates the directory, including any missing parents, before writing; an existing file
        /// with that name is overwritten.
        /// </summary>
        public void SaveFile(string fileName, string filePath, byte[] content)
        {
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }

            File.WriteAllBytes(Path.Combine(filePath, fileName), content);
        }

        /// <summary>
        /// Null, empty or whitespace-only text yields null, not a compressed empty buffer.
        /// </summary>
        public byte[] GZip(string data)
        {
            byte[] output = null;
            if (!string.IsNullOrWhiteSpace(data))
            {
                output = Zip(data);
            }
            return output;
        }

        public byte[] GZip(byte[] data)
        {
            byte[] output = null;
            if (data != null)
            {
                output = Zip(data);
            }
            return output;
        }


        /// <summary>
        /// Text is encoded as UTF-16 little-endian at two bytes per char, so UnZip output must be
        /// decoded with Encoding.Unicode to recover the text.
        /// </summary>
        public byte[] Zip(string text)
        {
            byte[] result = Encoding.Unicode.GetBytes(text);
            return Zip(result);
        }

        /// <summary>
        /// Compresses the Guid's default 36-character hyphenated string form, not its 16 raw bytes.
        /// </summary>
        public byte[] Zip(Guid guid)
        {
            return Zip(guid.ToString());
        }

        public byte[] Zip(byte[] buffer)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // leaveOpen is true, so disposing the GZip stream flushes its final block while
                // the MemoryStream stays readable.
                using (GZipStream compressionStream = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    compressionStream.Write(buffer, 0, buffer.Length);
                }

                ms.Position = 0;

                var compressedData = new byte[ms.Length];
                ms.Read(compressedData, 0, compressedData.Length);

                // The output is the GZip data plus 4 bytes holding the uncompressed length in
                // machine byte order. For example, a 10-byte input that compresses to 30 bytes
                // returns 34 bytes ending in the value 10.
                var gzBuffer = new byte[compressedData.Length + 4];
                Buffer.BlockCopy(compressedData, 0, gzBuffer, 0, compressedData.Length);
                Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, compressedData.Length, 4);
                return gzBuffer;
            }
        }

        public byte[] UnZip(byte[] compressedData)
        {
            var buffer = compressedData;

            using (MemoryStream ms = new MemoryStream())
            {
                // The original length is read from the last four bytes. A buffer shorter than four
                // bytes makes BitConverter throw.
                var attachSize = BitConverter.ToInt32(buffer, buffer.Length - 4);
                if (attachSize < 0)
                {
                    throw new InvalidDataException("Invalid decompressed size.");
                }
                // Only the GZip part is copied, so the trailer is never passed to the
                // decompressor.
                ms.Write(buffer, 0, buffer.Length - 4);

                ms.Position = 0;
                using (GZipStream reader = new GZipStream(ms, CompressionMode.Decompress))
                using (MemoryStream output = new MemoryStream())
                {
                    byte[] chunk = new byte[81920];
                    int read;
                    // Each read is capped at the bytes still expected, so the output never exceeds
                    // the stored size. With 100000 expected, the reads ask for 81920 and then
                    // 18080, and any data beyond that is left unread.
                    while (output.Length < attachSize
                        && (read = reader.Read(chunk, 0, (int)Math.Min(chunk.Length, attachSize - output.Length))) > 0)
                    {
                        output.Write(chunk, 0, read);
                    }

                    // A stream that ends early leaves the output short, and it is rejected.
                    if (output.Length != attachSize)
                    {
                        throw new InvalidDataException("Decompressed size does not match the stored size.");
                    }

                    return output.ToArray();
                }
            }
        }
    }
}
