/*
 * Reads a Stream in fixed-size chunks through a BinaryStreamReader buffer and offers byte, block,
 * character and line reads. Append pushes extra bytes or encoded text to be read ahead of what is
 * already buffered. Every read method loops the same way: when the buffer is empty, UpdateBuffer
 * pulls the next chunk, skips a leading encoding preamble and nests the rest. A base read of 0
 * ends the read and sets baseStreamFinished. Dispose closes only the base stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Ralvorix.Service.Utilities
{
    internal sealed class BinaryStreamWriter : IDisposable
    {
        /// <summary>
        /// Defaults to UTF-8 with no preamble and 4096-byte chunks.
        /// </summary>
        public BinaryStreamWriter(Stream baseStream): this(baseStream, new UTF8Encoding(false))
        {
        }
        public BinaryStreamWriter(Stream baseStream, Encoding encoding): this(baseStream, encoding, 4096)
        {
        }
        public BinaryStreamWriter(Stream baseStream, Encoding encoding, int readChunkSize)
        {
            this.baseStreamFinished = false;
            this.baseStream = baseStream;
            this.internalBuffer = new BinaryStreamReader(encoding);
            this.textEncoding = encoding;
            this.readChunkSize = readChunkSize;
        }

        /// <summary>
        /// Nested on top of the buffer, so it is read before any unread bytes of the current chunk.
        /// </summary>
        public void Append(byte[] buffer)
        {
            this.internalBuffer.NestWithArray(buffer);
        }
        public void Append(string value)
        {
            this.internalBuffer.NestWithArray(this.textEncoding.GetBytes(value));
        }
        public void Dispose()
        {
            this.baseStream.Close();
        }
        /// <summary>
        /// Returns -1 only after the buffer is empty and a base-stream read returns 0.
        /// </summary>
        public int ReadByte()
        {
            int input = -1;
            while (input == -1)
            {
                bool streamIsEmpty;
                if (!this.internalBuffer.IsNested())
                {
                    streamIsEmpty = this.UpdateBuffer() == 0;
                    if (streamIsEmpty)
                    {
                        this.baseStreamFinished = true;
                        return -1;
                    }
                }
                input = this.internalBuffer.ReadByte();
            }
            return input;
        }
        /// <summary>
        /// Returns fewer than count only when the base stream ends.
        /// </summary>
        public int Read(byte[] buffer, int index, int count)
        {
            int cursor = 0;
            while (cursor < count)
            {
                bool streamIsEmpty;
                if (!this.internalBuffer.IsNested())
                {
                    streamIsEmpty = this.UpdateBuffer() == 0;
                    if (streamIsEmpty)
                    {
                        this.baseStreamFinished = true;
                        return cursor;
                    }
                }
                cursor += this.internalBuffer.Read(buffer, index + cursor, count - cursor);
            }
            return cursor;
        }
        /// <summary>
        /// Here count is in characters, decoded by the buffer's readers.
        /// </summary>
        public int Read(char[] buffer, int index, int count)
        {
            int cursor = 0;
            while (cursor < count)
            {
                bool streamIsEmpty;
                if (!this.internalBuffer.IsNested())
                {
                    streamIsEmpty = this.UpdateBuffer() == 0;
                    if (streamIsEmpty)
                    {
                        this.baseStreamFinished = true;
                        return cursor;
                    }
                }
                cursor += this.internalBuffer.Read(buffer, index + cursor, count - cursor);
            }
            return cursor;
        }

        public byte[] ReadLine()
        {
            MemoryStream buffer = new MemoryStream();
            while (true)
            {
                bool streamIsEmpty;
                if (!this.internalBuffer.IsNested())
                {
                    streamIsEmpty = this.UpdateBuffer() == 0;
                    if (streamIsEmpty)
                    {
                        this.baseStreamFinished = true;
                        return buffer.ToArray();
                    }
                    // A chunk consisting only of the preamble returns a nonzero count but nests
                    // nothing, so loop to fetch the next chunk.
                    if (!this.internalBuffer.IsNested())
                    {
                        continue;
                    }
                }
                bool isFinished;
                // isFinished true means the chunk ended before a newline, so the bytes are kept
                // and the next chunk is loaded; false means a full line was read.
                byte[] lineBytes = this.internalBuffer.ReadLine(out isFinished);
                buffer.Write(lineBytes, 0, lineBytes.Length);
                if (!isFinished)
                {
                    return buffer.ToArray();
                }
            }
        }
        public string ReadLineAsString()
        {
            byte[] buffer = this.ReadLine();
            // At end of stream ReadLine returns an empty array, so this yields an empty string,
            // not null.
            return this.textEncoding.GetString(buffer);
        }

        private int UpdateBuffer()
        {
            byte[] buffer = new byte[this.readChunkSize];
            int bytesRead = this.baseStream.Read(buffer, 0, buffer.Length);
            int preambleLength = this.DetectAndRemovePreamble(buffer);
            if (bytesRead - preambleLength > 0)
            {
                // Example with 4096-byte chunks: a full read starting with a 3-byte preamble
                // copies 4093 bytes into a new array, a short read copies just its bytes, and a
                // full read with no preamble nests the buffer itself.
                bool isPartialArray = bytesRead != buffer.Length || preambleLength > 0;
                if (isPartialArray)
                {
                    byte[] partialBuffer = new byte[bytesRead - preambleLength];
                    System.Buffer.BlockCopy(buffer, preambleLength, partialBuffer, 0, bytesRead - preambleLength);
                    this.internalBuffer.NestWithArray(partialBuffer);
                }
                else
                {
                    this.internalBuffer.NestWithArray(buffer);
                }
            }
            // The raw count includes preamble bytes, so 0 means only that the base stream had
            // nothing left.
            return bytesRead;
        }
        /// <summary>
        /// Returns the preamble length when the buffer starts with it and 0 otherwise; nothing is
        /// removed here. It runs on every chunk, not only the first, and an empty preamble, as with
        /// the default encoding, matches with length 0.
        /// </summary>
        private int DetectAndRemovePreamble(byte[] buffer)
        {
            byte[] preambleBytes = this.textEncoding.GetPreamble();
            bool matches = true;
            for (int i = 0; i < preambleBytes.Length; i++)
            {
                if (preambleBytes[i] != buffer[i])
                {
                    matches = false;
                }
            }
            return matches ? preambleBytes.Length : 0;
        }

        private readonly int readChunkSize;
        private readonly Encoding textEncoding;
        private readonly Stream baseStream;
        private readonly BinaryStreamReader internalBuffer;
        /// <summary>
        /// Set when a base-stream read returns 0.
        /// </summary>
        private bool baseStreamFinished;
    }
}
