/*
 * Keeps one internal byte array and a read position. Fill refills it from the stream only once
 * every byte has been consumed, and ReadLine and ReadBytes take from it. Unread puts bytes in
 * front of whatever is still unread, so a caller can read ahead and hand data back. Dispose does
 * nothing, so closing the stream stays with the caller.
 */
using System;
using System.IO;
using System.Text;

namespace Ralvorix.Echo.Client.SA.InternalCommunication
{
    /// <summary>
    /// Reads a stream as lines or as bytes, and takes data back (Unread) to be read again first.
    /// </summary>
    public class BufferedStreamReader : IDisposable
    {
        private readonly Stream _stream;
        private readonly Encoding _encoding;
        private readonly int _bufferSize;
        private byte[] _buffer = new byte[0];
        private int _position;

        public BufferedStreamReader(Stream stream, Encoding encoding, int bufferSize)
        {
            _stream = stream;
            _encoding = encoding;
            _bufferSize = bufferSize;
        }

        public void Unread(string data)
        {
            Unread(_encoding.GetBytes(data));
        }

        public void Unread(byte[] data)
        {
            // The new array holds the returned bytes followed by the unread rest. For example, 3
            // bytes still unread plus 2 given back make 5, read from position 0 in that order.
            var buffer = new byte[data.Length + _buffer.Length - _position];
            Buffer.BlockCopy(data, 0, buffer, 0, data.Length);
            Buffer.BlockCopy(_buffer, _position, buffer, data.Length, _buffer.Length - _position);
            _buffer = buffer;
            _position = 0;
        }

        /// <summary>
        /// Fills the buffer up to count bytes; 0 only at the end of the stream.
        /// </summary>
        public int ReadBytes(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count && Fill())
            {
                // Copies what the buffer holds, up to what is still wanted. The stream is read
                // again only when the buffer is used up, so the call blocks until count bytes
                // arrive or the stream ends.
                int n = Math.Min(count - total, _buffer.Length - _position);
                Buffer.BlockCopy(_buffer, _position, buffer, offset + total, n);
                _position += n;
                total += n;
            }
            return total;
        }

        /// <summary>
        /// The next line without its "\n" or "\r\n"; null at the end of the stream.
        /// </summary>
        public string ReadLine()
        {
            var line = new MemoryStream();
            bool any = false;
            while (Fill())
            {
                any = true;
                byte b = _buffer[_position++];
                if (b == (byte)'\n')
                {
                    break;
                }
                line.WriteByte(b);
            }
            // Null only when the stream ended before any byte was read. An empty line gives the
            // empty string.
            if (!any)
            {
                return null;
            }
            var bytes = line.ToArray();
            // One trailing '\r' is removed, so "a\r\n" gives "a". A last line without '\n' is
            // returned as well.
            int length = bytes.Length > 0 && bytes[bytes.Length - 1] == (byte)'\r' ? bytes.Length - 1 : bytes.Length;
            return _encoding.GetString(bytes, 0, length);
        }

        private bool Fill()
        {
            if (_position < _buffer.Length)
            {
                return true;
            }
            var buffer = new byte[_bufferSize];
            int read = _stream.Read(buffer, 0, buffer.Length);
            if (read <= 0)
            {
                return false;
            }
            Array.Resize(ref buffer, read);
            _buffer = buffer;
            _position = 0;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
