/*
 * Sends a string as a UTF-8 XML POST and returns the whole response body as text.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Ralvorix.Echo.Shared.Tools
{
    /// <summary>
    /// Implements HttpTools
    /// </summary>
    public class HttpTools
    {

        public HttpTools() 
        {
        }

        /// <summary>
        /// Does the post.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="body">The body.</param>
        /// <returns>System.String.</returns>
        public static string DoPost(string url, string body = "")
        {
            string result = "";

            // WebRequest.Create picks the concrete request type from the URL scheme.
            System.Net.WebRequest request = System.Net.WebRequest.Create(url);

            byte[] data = Encoding.UTF8.GetBytes(body);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=UTF-8";
            // ContentLength must be set before the request stream is opened. It is the UTF-8 byte
            // count, so the default empty body sends zero bytes.
            request.ContentLength = data.Length;
            Stream stream = request.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();

            // For HTTP, a non-success status makes GetResponse throw a WebException instead of
            // returning the error body.
            WebResponse response = request.GetResponse();
            Stream stream1 = response.GetResponseStream();
            // StreamReader decodes as UTF-8 unless the body begins with a byte order mark that
            // names another encoding.
            StreamReader reader = new StreamReader(stream1);
            result = reader.ReadToEnd();

            reader.Close();
            stream1.Close();
            response.Close();

            return result;
        }
    }
}
