using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Ralvorix.Echo.Client.SA.InternalCommunication
{
    // Description
    // http://www.codeproject.com/KB/ajax/asyncFileUpload.aspx
    // http://en.wikipedia.org/wiki/MIME#Multipart_messages
    // http://www.w3.org/Protocols/rfc1341/7_2_Multipart.html
    // http://www.w3.org/TR/html5/forms.html#multipart-form-data
    // http://www.ietf.org/rfc/rfc2388.txt

    public class HttpMultipartParser
    {
        /// <summary>
        /// Parses the whole stream inside the constructor. Parts with a "filename" header go to
        /// Files, and all others go to Parameters keyed by name.
        /// </summary>
        public class MultipartFormDataParser
        {
            private readonly string startBoundary;

            private readonly byte[] startBoundaryBytes;

            private readonly string endBoundary;

            private readonly byte[] endBoundaryBytes;

            private bool finalBoundaryFound;

            /// <summary>
            /// Initializes a new instance of the <see cref="MultipartFormDataParser" /> class by parsing the stream using UTF-8
            /// and the boundary specified in the stream.
            /// </summary>
            /// <param name="stream">The stream containing the multipart data.</param>
            public MultipartFormDataParser(System.IO.Stream stream) : this(stream, (string)null, System.Text.Encoding.UTF8, 4096)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MultipartFormDataParser" /> class by parsing the stream using UTF-8
            /// and the specified boundary.
            /// </summary>
            /// <param name="stream">The stream containing the multipart data.</param>
            /// <param name="boundary">The multipart/form-data boundary.</param>
            public MultipartFormDataParser(System.IO.Stream stream, string boundary) : this(stream, boundary, System.Text.Encoding.UTF8, 4096)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MultipartFormDataParser" /> class by parsing the stream using the specified encoding
            /// and the boundary specified in the stream.
            /// </summary>
            /// <param name="stream">The stream containing the multipart data.</param>
            /// <param name="encoding">The encoding to use when parsing the stream.</param>
            public MultipartFormDataParser(System.IO.Stream stream, System.Text.Encoding encoding) : this(stream, (string)null, encoding, 4096)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MultipartFormDataParser" /> class by parsing the stream using the specified encoding
            /// and boundary.
            /// </summary>
            /// <param name="stream">The stream containing the multipart data.</param>
            /// <param name="boundary">The multipart/form-data boundary.</param>
            /// <param name="encoding">The encoding to use when parsing the stream.</param>
            public MultipartFormDataParser(System.IO.Stream stream, string boundary, System.Text.Encoding encoding) : this(stream, boundary, encoding, 4096)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MultipartFormDataParser" /> class by parsing the stream using the specified encoding, binary
            /// buffer size, and the boundary specified in the stream.
            /// </summary>
            /// <param name="stream">The stream containing the multipart data.</param>
            /// <param name="encoding">The encoding to use when parsing the stream.</param>
            /// <param name="binaryBufferSize">The size of the buffer used when parsing binary data.</param>
            public MultipartFormDataParser(System.IO.Stream stream, System.Text.Encoding encoding, int binaryBufferSize) : this(stream, (string)null, encoding, binaryBufferSize)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MultipartFormDataParser" /> class by parsing the stream using the specified encoding,
            /// boundary, and binary buffer size.
            /// </summary>
            /// <param name="stream">The stream containing the multipart data.</param>
            /// <param name="boundary">The multipart/form-data boundary.</param>
            /// <param name="encoding">The encoding to use when parsing the stream.</param>
            /// <param name="binaryBufferSize">The size of the buffer used when parsing binary data.</param>
            public MultipartFormDataParser(System.IO.Stream stream, string boundary, System.Text.Encoding encoding, int binaryBufferSize)
            {
                // Created before the boundary check, so an unparsed stream still leaves empty,
                // non-null collections.
                this.Parameters = new Dictionary<string, ParameterPart>();
                this.Files = new List<FilePart>();

                this.Encoding = encoding;
                this.BinaryBufferSize = binaryBufferSize;

                this.finalBoundaryFound = false;

                using (BufferedStreamReader reader = new BufferedStreamReader(stream, this.Encoding, this.BinaryBufferSize))
                {
                    if (boundary == null)
                    {
                        boundary = GetBoundary(reader);
                    }

                    // An empty boundary skips parsing entirely; both collections stay empty.
                    if (string.IsNullOrEmpty(boundary))
                    {
                        return;
                    }

                    // For boundary "abc" the lines are "--abc" and "--abc--". The end boundary
                    // begins with the start boundary, which the tie rule in ParseFilePart depends
                    // on.
                    this.startBoundary = "--" + boundary;
                    this.endBoundary = this.startBoundary + "--";
                    this.startBoundaryBytes = this.Encoding.GetBytes(this.startBoundary);
                    this.endBoundaryBytes = this.Encoding.GetBytes(this.endBoundary);

                    this.Parse(reader);
                }
            }

            /// <summary>
            /// Gets or sets the size of the binary buffer.
            /// </summary>
            /// <value>The size of the binary buffer.</value>
            public int BinaryBufferSize { get; set; }

            /// <summary>
            /// Gets the encoding.
            /// </summary>
            /// <value>The encoding.</value>
            public System.Text.Encoding Encoding { get; private set; }

            /// <summary>
            /// Gets the files that were parsed from the multipart/form-data content.
            /// </summary>
            /// <value>The files that were parsed from the multipart/form-data content.</value>
            public List<FilePart> Files { get; private set; }

            /// <summary>
            /// Gets the parameters that were parsed from the multipart/form-data content.
            /// </summary>
            /// <value>The parameters that were parsed from the multipart/form-data content.</value>
            public Dictionary<string, ParameterPart> Parameters { get; private set; }

            /// <summary>
            /// Gets the boundary from stream.
            /// </summary>
            /// <param name="reader">The reader containing the multipart data.</param>
            /// <returns>The boundary for the content.</returns>
            private static string GetBoundary(BufferedStreamReader reader)
            {
                // Drops the first two characters of the first line, so "--abc" gives "abc".
                string boundary = string.Concat(reader.ReadLine().Skip(2));
                // Pushes the line back so Parse can still find the opening boundary with ReadLine.
                reader.Unread("--" + boundary + "\n");
                return boundary;
            }

            /// <summary>
            /// Gets the index of the next newline in the data.
            /// </summary>
            /// <param name="data">The data.</param>
            /// <param name="offset">The offset.</param>
            /// <param name="maxBytes">The maximum number of bytes of a newline.</param>
            /// <returns>The index of the newline in the entire data, or -1.</returns>
            private int FindNextNewline(ref byte[] data, int offset, int maxBytes)
            {
                // Newlines are encoded with the parser's encoding so multi-byte encodings match.
                // In UTF-16, "\r\n" is 4 bytes.
                var newlines = new byte[][]
                    {
                        this.Encoding.GetBytes("\r\n"),
                        this.Encoding.GetBytes("\n")
                    };

                Array.Sort(newlines, (a, b) => b.Length - a.Length); // Sort to find the largest newline length first
                byte[] temp = data; // No need to copy the array data if we can go off the offset
                if (offset != 0)
                {
                    temp = data.Skip(offset).ToArray(); // Copy the data starting with the offset
                }

                foreach (byte[] newline in newlines)
                {
                    int index = ByteSearch.IndexOf(temp, newline);
                    if (index != -1)
                    {
                        // The returned index may lie anywhere after offset, not only inside the
                        // look-behind window.
                        return index + offset; // Plus offset because we return the index from the entire data
                    }
                }

                return -1;
            }

            /// <summary>
            /// Gets the length of the newline in bytes.
            /// </summary>
            /// <param name="data">The array containing the newline.</param>
            /// <param name="offset">The offset the start of the newline index.</param>
            /// <returns>The length of the newline contained in data at offset.</returns>
            private int GetNewlineLength(ref byte[] data, int offset)
            {
                // Returns 0 when no newline starts at offset, so callers subtract or skip nothing.
                var newlines = new byte[][]
                {
                    this.Encoding.GetBytes("\r\n"),
                    this.Encoding.GetBytes("\n")
                };

                foreach (byte[] newline in newlines)
                {
                    bool isMatch = false;
                    for (int i = 0; i < newline.Length; i++)
                    {
                        if (newline[i] != data[offset + i])
                        {
                            isMatch = false;
                            break; // Block mismatch, try next newline
                        }
                        isMatch = true; // This can be set multiple times, it is intentional as all bytes must match
                    }

                    if (isMatch)
                    {
                        return newline.Length; // The length of the current matching newline
                    }
                }

                return 0;
            }

            /// <summary>
            /// Parses the reader for the multipart/form-data content contained within.
            /// </summary>
            /// <param name="reader">The reader containing the multipart data.</param>
            private void Parse(BufferedStreamReader reader)
            {
                // Find first boundary, we will ignore anything in the content before the first boundary
                string boundary = string.Empty;
                // Lines before the first boundary are discarded. Running out of lines first raises
                // ReaderException.
                while (boundary != this.startBoundary)
                {
                    boundary = reader.ReadLine();

                    if (boundary == null)
                    {
                        throw new ReaderException("Unable to find the first boundary in the multipart content, aborting.");
                    }
                }

                // Each ReadMimePart consumes one part plus the boundary that closes it. A stream
                // ending without the final boundary makes the next ReadMimePart throw.
                while (!this.finalBoundaryFound)
                {
                    this.ReadMimePart(reader);
                }
            }

            /// <summary>
            /// Reads binary content through two buffers so a boundary split across two reads is
            /// still found. With a 4096 buffer, a boundary starting at byte 4090 of one read and
            /// ending in the next is seen in the combined 8192-byte window.
            /// </summary>
            private FilePart ParseFilePart(Dictionary<string, string> headerParts, BufferedStreamReader reader)
            {
                MemoryStream temp = new MemoryStream();
                byte[] buffer = new byte[this.BinaryBufferSize];
                byte[] previousBuffer = new byte[this.BinaryBufferSize];

                int read = 0;
                int previousRead = 0;

                // Primes the first half of the window before the loop.
                previousRead = reader.ReadBytes(previousBuffer, 0, previousBuffer.Length);

                do
                {
                    read = reader.ReadBytes(buffer, 0, buffer.Length);

                    // Copy two byte arrays into one
                    byte[] boundaryCheckData = new byte[this.BinaryBufferSize * 2];
                    Buffer.BlockCopy(previousBuffer, 0, boundaryCheckData, 0, previousRead);
                    Buffer.BlockCopy(buffer, 0, boundaryCheckData, previousRead, read);

                    // Find where the next boundary starts, ensuring to get the lower index if both start and end boundary are found
                    int endBoundaryIndex = ByteSearch.IndexOf(boundaryCheckData, this.endBoundaryBytes);
                    int endBoundaryLength = this.endBoundaryBytes.Length;

                    int startBoundaryIndex = ByteSearch.IndexOf(boundaryCheckData, this.startBoundaryBytes);
                    int startBoundaryLength = this.startBoundaryBytes.Length;

                    int boundaryIndex = -1;
                    int boundaryLength = 0;
                    
                    if (endBoundaryIndex >= 0 && startBoundaryIndex >= 0)
                    {
                        // At equal indexes the end boundary wins. A start-boundary match at the
                        // same index is only the prefix of "--abc--".
                        if (startBoundaryIndex < endBoundaryIndex)
                        {
                            boundaryIndex = startBoundaryIndex;
                            boundaryLength = startBoundaryLength;
                        }
                        else
                        {
                            boundaryIndex = endBoundaryIndex;
                            boundaryLength = endBoundaryLength;
                            this.finalBoundaryFound = true;
                        }
                    }
                    else if (startBoundaryIndex >= 0 && endBoundaryIndex < 0)
                    {
                        boundaryIndex = startBoundaryIndex;
                        boundaryLength = startBoundaryLength;
                    }
                    else if (startBoundaryIndex < 0 && endBoundaryIndex >= 0)
                    {
                        boundaryIndex = endBoundaryIndex;
                        boundaryLength = endBoundaryLength;
                        this.finalBoundaryFound = true;
                    }

                    if (boundaryIndex != -1)
                    {
                        // Length of the newline that follows the boundary
                        int trailingNewlineLength = this.GetNewlineLength(ref boundaryCheckData, boundaryIndex + boundaryLength);

                        // Need to do a look behind for the newline before the boundary to ignore
                        int maxNewlineBytes = this.Encoding.GetMaxByteCount(2);
                        int newlineIndex = this.FindNextNewline(ref boundaryCheckData, Math.Max(0, boundaryIndex - maxNewlineBytes), maxNewlineBytes);
                        int newlineLength = this.GetNewlineLength(ref boundaryCheckData, newlineIndex);

                        // Drops the newline before the boundary from the content. For
                        // "xyz\r\n--abc" at boundaryIndex 5, 3 bytes are written. Earlier bytes
                        // were written on previous passes.
                        temp.Write(boundaryCheckData, 0, boundaryIndex - newlineLength);

                        // Put back everything after the boundary and its newline
                        int cutoffIndex = boundaryIndex + boundaryLength + trailingNewlineLength;
                        // For example previousRead 4096, read 100 and cutoff 4150 leave 46 bytes.
                        // They are unread so the next part's headers start right after the
                        // boundary line.
                        int remainingLength = (previousRead + read) - cutoffIndex;
                        byte[] remainingBuffer = new byte[remainingLength];
                        Buffer.BlockCopy(boundaryCheckData, cutoffIndex, remainingBuffer, 0, remainingLength);

                        reader.Unread(remainingBuffer);

                        // Rewinds so FilePart.Data reads from the start.
                        temp.Position = 0;
                        temp.Flush();
                        break;
                    }

                    // With no boundary, only the older half is written. The newer half becomes the
                    // next older half, so a boundary straddling it is checked on the next pass.
                    temp.Write(previousBuffer, 0, previousRead);
                    temp.Flush();

                    // Swap the buffers
                    byte[] swapBuffer = buffer;
                    buffer = previousBuffer;
                    previousBuffer = swapBuffer;
                    previousRead = read;
                }
                while (previousRead != 0);

                // Defaults match FilePart's short constructor.
                var contentDisposition = GetHeaderValue(headerParts, "Content-Disposition", "file; name=file; filename=\"file\"");
                var contentType = GetHeaderValue(headerParts, "Content-Type", "application/octet-stream");

                // A part without a "name" key makes this lookup throw KeyNotFoundException.
                return new FilePart(headerParts["name"], headerParts["filename"], temp, contentType, contentDisposition);
            }

            /// <summary>
            /// Returns the text after the colon of the header line stored as a key, or the default.
            /// </summary>
            private static string GetHeaderValue(Dictionary<string, string> headerParts, string headerName, string defaultValue)
            {
                string key = headerParts.Keys.FirstOrDefault(k => k.StartsWith(headerName + ":", StringComparison.OrdinalIgnoreCase));
                return key == null ? defaultValue : key.Substring(headerName.Length + 1).Trim();
            }

            /// <summary>
            /// Lines are joined with CRLF, so a value sent as lines "a" and "b" comes
            /// back as "a\r\nb".
            /// </summary>
            private ParameterPart ParseParameterPart(Dictionary<string, string> headerParts, BufferedStreamReader reader)
            {
                StringBuilder contentBuilder = new StringBuilder();

                string currentLine = reader.ReadLine();
                string separator = string.Empty;

                while (currentLine != this.startBoundary && currentLine != this.endBoundary)
                {
                    if (currentLine == null)
                    {
                        throw new ReaderException("Incomplete mime body sub-header found. No end-boundary.");
                    }

                    contentBuilder.Append(separator).Append(currentLine);
                    separator = "\r\n";
                    currentLine = reader.ReadLine();
                }

                // The closing boundary line was consumed by the loop, so the parse ends after this
                // part.
                if (currentLine == this.endBoundary)
                {
                    this.finalBoundaryFound = true;
                }

                return new ParameterPart(headerParts["name"], contentBuilder.ToString());
            }

            /// <summary>
            /// Reads the sub-headers and content object to be used.
            /// </summary>
            /// <param name="reader">The reader containing the multipart/form-data content.</param>
            private void ReadMimePart(BufferedStreamReader reader)
            {
                var headerFieldNameAndValue = new Dictionary<string, string>();

                // Header lines are read up to the first empty line. Each line splits on ';' and
                // then '='. For 'Content-Disposition: form-data; name="f"; filename="a.txt"' the
                // keys are "Content-Disposition: form-data" (empty value), "name" → "f" and
                // "filename" → "a.txt". A value holding '=' keeps only the text before the second
                // '='.
                for (string line = reader.ReadLine(); line != string.Empty; line = reader.ReadLine())
                {
                    if (line == null)
                    {
                        throw new ReaderException("End of stream reached with no more data to read.");
                    }

                    // A boundary inside a header block means the part has no body.
                    if (line == this.startBoundary || line == this.endBoundary)
                    {
                        throw new ReaderException("Incomplete mime body sub-header found. No end-boundary.");
                    }

                    var colonSplit = from part in line.Split(';')
                                     let keyValue = part.Split('=')
                                     let key = keyValue[0].Trim().Trim('\"')
                                     let value = keyValue.Count() > 1 ? keyValue[1].Trim().Trim('\"') : String.Empty
                                     select new { key, value };

                    var currentHeaderFieldNameAndValue = colonSplit.ToDictionary(e => e.key, e => e.value);
                    // A key repeated across header lines makes Add throw ArgumentException. It is
                    // logged and reported as ReaderException.
                    try
                    {
                        foreach (var keyValuePair in currentHeaderFieldNameAndValue) 
                        {
                            headerFieldNameAndValue.Add(keyValuePair.Key, keyValuePair.Value);
                        }
                    }
                    catch (ArgumentException argumentException)
                    {
                        Ralvorix.Echo.Client.Tools.Log.Error(argumentException);  
                        throw new ReaderException("Key value pair is not in the correct format");
                    }
                }

                // Even an empty filename value routes the part to Files.
                if (headerFieldNameAndValue.ContainsKey("filename"))
                {
                    FilePart filePart = this.ParseFilePart(headerFieldNameAndValue, reader);
                    this.Files.Add(filePart);
                }
                else
                {
                    ParameterPart parameterPart = this.ParseParameterPart(headerFieldNameAndValue, reader);
                    // Two parameter parts with the same name make Add throw ArgumentException,
                    // which ends the parse.
                    this.Parameters.Add(parameterPart.Name, parameterPart);
                }
            }
        }
    }
}
