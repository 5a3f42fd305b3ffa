/*
 * Presents a stack of in-memory byte arrays as one readable sequence. NestWithArray pushes a
 * BinaryReader over a new MemoryStream, and every read draws from the top reader. When that reader
 * runs dry it is disposed and popped, so reading carries on in the array beneath; the most
 * recently nested array is therefore consumed first. ReadLine splits on the byte form of '\n'
 * under TextEncoding. BinaryStreamWriter uses an instance as its buffer, nesting each chunk it
 * reads from its base stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
namespace Ralvorix.Service.Utilities
{
    internal sealed class BinaryStreamReader
    {
        /// <summary>
        /// Hidden from the debugger so that only the TextEncoding property shows.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Encoding textEncoding;
        public BinaryStreamReader()
            : this(Encoding.UTF8)
        {
        }
        /// <summary>
        /// The top of the stack is the array being read; readers below it resume once it is
        /// exhausted and popped.
        /// </summary>
        private readonly Stack<BinaryReader> readerStack = new Stack<BinaryReader>();
        public BinaryStreamReader(Encoding textEncoding)
        {
            this.TextEncoding = textEncoding;
        }
        /// <summary>
        /// A change affects only readers nested afterwards, since each BinaryReader takes its
        /// encoding when it is created, but ReadLine uses the new newline bytes at once.
        /// </summary>
        public Encoding TextEncoding
        {
            get { return textEncoding; }
            set { textEncoding = value; }
        }
        public bool IsNested()
        {
            return this.readerStack.Any();
        }
        /// <summary>
        /// Peek here and Pop below throw InvalidOperationException when nothing is nested, so check
        /// IsNested first.
        /// </summary>
        public BinaryReader Current()
        {
            return this.readerStack.Peek();
        }
        public BinaryReader Pop()
        {
            return this.readerStack.Pop();
        }
        /// <summary>
        /// Pushes onto the top, so these bytes are read before whatever remains of earlier nested
        /// arrays.
        /// </summary>
        public void NestWithArray(byte[] array)
        {
            this.readerStack.Push(new BinaryReader(new MemoryStream(array), this.TextEncoding));
        }
        /// <summary>
        /// Returns the next byte, moving down through exhausted arrays, or -1 once the stack is
        /// empty; with nothing nested at all, Peek throws instead.
        /// </summary>
        public int ReadByte()
        {
            BinaryReader reader = this.readerStack.Peek();
            while (true)
            {
                int input;
                // The base stream is read directly, so each value here is one byte, even where
                // TextEncoding spreads a character over several bytes.
                while ((input = reader.BaseStream.ReadByte()) != -1)
                {
                    return input;
                }
                reader.Dispose();
                this.readerStack.Pop();
                if (!this.readerStack.Any())
                {
                    return -1;
                }
                reader = this.readerStack.Peek();
            }
        }
        /// <summary>
        /// Fills up to count bytes, crossing into lower arrays as each one empties. It returns
        /// fewer than count only when the whole stack runs out, and 0 when nothing is nested.
        /// </summary>
        public int Read(byte[] buffer, int index, int count)
        {
            int readCount;
            if (!this.IsNested())
            {
                readCount = 0;
            }
            else
            {
                int total = 0;
                BinaryReader current = this.readerStack.Peek();
                while (total < count && this.readerStack.Any())
                {
                    int bytesRead = current.Read(buffer, index + total, count - total);
                    // A zero read means the top array is spent; UnNest disposes it and yields the
                    // next reader, or null.
                    if (bytesRead == 0)
                    {
                        bool hasMore = (current = this.UnNest()) != null;
                        if (!hasMore)
                        {
                            break;
                        }
                    }
                    else
                    {
                        total += bytesRead;
                    }
                }
                readCount = total;
            }
            return readCount;
        }
        /// <summary>
        /// Works like the byte overload, but count is in characters, decoded by each BinaryReader
        /// with the encoding it was created with.
        /// </summary>
        public int Read(char[] buffer, int index, int count)
        {
            int readCount;
            if (!this.IsNested())
            {
                readCount = 0;
            }
            else
            {
                int total = 0;
                BinaryReader current = this.readerStack.Peek();
                while (total < count && this.readerStack.Any())
                {
                    int bytesRead = current.Read(buffer, index + total, count - total);
                    if (bytesRead == 0)
                    {
                        bool hasMore = (current = this.UnNest()) != null;
                        if (!hasMore)
                        {
                            break;
                        }
                    }
                    else
                    {
                        total += bytesRead;
                    }
                }
                readCount = total;
            }
            return readCount;
        }
        public byte[] ReadLine()
        {
            bool isFinished;
            return this.ReadLine(out isFinished);
        }
        /// <summary>
        /// Returns bytes up to the next '\n' with every single-byte '\r' dropped and the newline itself
        /// left out. isFinished turns true only when the whole stack runs out; in that case the
        /// partial line is returned. Returns null when nothing is nested.
        /// </summary>
        public byte[] ReadLine(out bool isFinished)
        {
            isFinished = false;
            if (!this.IsNested())
            {
                return null;
            }
            BinaryReader current = this.readerStack.Peek();
            // Computed on each call from the current TextEncoding: one byte each under UTF-8, two
            // under UTF-16.
            byte[] carriageReturnBytes = this.TextEncoding.GetBytes(new char[] { '\r' });
            byte[] newLineBytes = this.TextEncoding.GetBytes(new char[] { '\n' });
            // Counts how many leading bytes of the newline sequence have matched so far; it
            // survives array boundaries, so a newline split across two nested arrays is still
            // found.
            int newLineByteIndex = 0;
            MemoryStream buffer = new MemoryStream();
            while (true)
            {
                int input = current.BaseStream.ReadByte();
                // This is a loop because the next array down may itself be empty.
                while (input == -1)
                {
                    this.readerStack.Pop();
                    if (!this.readerStack.Any())
                    {
                        isFinished = true;
                        return buffer.ToArray();
                    }
                    current.Dispose();
                    current = this.readerStack.Peek();
                    input = current.BaseStream.ReadByte();
                }
                // When '\r' encodes to a single byte, that byte is thrown away wherever it occurs,
                // not only in front of '\n'; wider encodings keep it.
                bool isCarriageReturned = carriageReturnBytes.Length == 1 && input == carriageReturnBytes[0];
                if (isCarriageReturned)
                {
                }
                else
                {
                    bool matchesNewLine = input == newLineBytes[newLineByteIndex];
                    if (matchesNewLine)
                    {
                        newLineByteIndex++;
                    }
                    else
                    {
                        // A partial newline match failed, so the bytes matched so far are written
                        // back as data before the current byte; the current byte is not re-tested
                        // as the start of a new match.
                        if (newLineByteIndex != 0)
                        {
                            byte[] trimmedNewLine = newLineBytes.Take(newLineByteIndex).ToArray();
                            buffer.Write(trimmedNewLine, 0, trimmedNewLine.Length);
                        }
                        buffer.Write(new byte[] { (byte)input }, 0, 1);
                        newLineByteIndex = 0;
                    }
                    // Example, UTF-8 input "ab\r\n": a and b are buffered, \r is dropped, and \n
                    // raises the index to 1, equal to the length, so "ab" is returned without the
                    // newline.
                    bool isNewLine = newLineByteIndex == newLineBytes.Length;
                    if (isNewLine)
                    {
                        return buffer.ToArray();
                    }
                }
            }
        }
        public string ReadLineAsString()
        {
            bool isFinished;
            return this.ReadLineAsString(out isFinished);
        }
        /// <summary>
        /// Null only when nothing was nested; otherwise the line bytes are decoded with the current
        /// TextEncoding.
        /// </summary>
        public string ReadLineAsString(out bool isFinished)
        {
            byte[] line = this.ReadLine(out isFinished);
            string result;
            if (line == null)
            {
                result = null;
            }
            else
            {
                result = this.TextEncoding.GetString(line);
            }
            return result;
        }
        /// <summary>
        /// Disposes and removes the spent top reader and returns the new top, or null when the
        /// stack is empty.
        /// </summary>
        private BinaryReader UnNest()
        {
            BinaryReader last = this.readerStack.Pop();
            last.Dispose();
            return this.readerStack.Any() ? this.readerStack.Peek() : null;
        }
    }
}
