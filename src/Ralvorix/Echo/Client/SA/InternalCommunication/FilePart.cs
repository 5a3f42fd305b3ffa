/*
 * Holds one file part of a multipart body: its names, content type, disposition and data stream.
 * The parser passes in a MemoryStream rewound to 0. FilePart never disposes that stream.
 */
using System.IO;

namespace Ralvorix.Echo.Client.SA.InternalCommunication
{
    public class FilePart
    {
        private Stream data;

        /// <summary>
        /// Defaults to a generic binary type and a disposition naming the part "file".
        /// </summary>
        public FilePart(string name, string fileName, Stream data) : this(name, fileName, data, "application/octet-stream", "file; name=file; filename=\"file\"")
        {
        }

        public FilePart(string name, string fileName, Stream data, string contentType, string contentDisposition)
        {
            Name = name;
            FileName = fileName;
            Data = data;
            ContentType = contentType;
            ContentDisposition = contentDisposition;
        }

        public Stream Data
        {
            get { return data; }
            private set { data = value; }
        }

        public string FileName { get; set; }

        public string Name { get; set; }

        public string ContentType { get; set; }

        public string ContentDisposition { get; set; }
    }
}
