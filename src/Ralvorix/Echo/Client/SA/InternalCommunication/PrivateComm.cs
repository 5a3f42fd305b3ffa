/*
 * Builds multipart/form-data request bodies by hand and posts them with HttpWebRequest, accepting
 * the server certificate only when there are no SSL policy errors. The internal Send adds the
 * action as a form field, posts the body, and wraps a 200 response in a MultipartFormDataParser;
 * on failure it logs and returns null. IsHostAvailable uses the private Send overload, which
 * returns the request itself, to send a Hello and check the status code. Both paths build the body
 * with GetMultipartFormData and use a fresh boundary for each request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using static Ralvorix.Echo.Client.SA.InternalCommunication.HttpMultipartParser;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain.Enum;
using Formatting=System.Xml.Formatting;

namespace Ralvorix.Echo.Client.SA.InternalCommunication
{
    public static class PrivateComm
    {
        /// <summary>
        /// Send a request to the Server
        /// </summary>
        /// <param name="url">The Asset Service URL</param>
        /// <param name="action">The Action to Execute</param>
        /// <param name="parameters">The Parameters to Send</param>
        /// <param name="files">The Files to Send</param>
        /// <param name="cookieContainer"></param>
        /// <returns>The Response</returns>
        internal static MultipartFormDataParser Send(string url, RequestAction action,
            Dictionary<RequestParam, string> parameters,
            Dictionary<RequestFile, byte[]> files,
            CookieContainer cookieContainer)
        {
            // A null dictionary is replaced so that the action field can still be added.
            if (parameters == null)
            {
                parameters = new Dictionary<RequestParam, string>();
            }
            // Action goes into the caller's own dictionary, so Add throws if an Action entry
            // already exists; the finally block removes it again after the response step.
            parameters.Add(RequestParam.Action, action.ToString());
            // The boundary is a run of dashes followed by a new Guid, so it differs on every
            // request.
            string requestRef = string.Format("-------------------------{0}", Guid.NewGuid());
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            var formData = GetMultipartFormData(parameters, files, requestRef);
            request.Method = "POST";
            // The header gives the bare boundary; in the body each part starts with two extra
            // dashes, and the end marker adds two dashes after it.
            request.ContentType = @"multipart/form-data; boundary=" + requestRef;
            request.ContentLength = formData.Length;
            request.ServerCertificateValidationCallback = HasNoPolicyErrors;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(formData, 0, formData.Length);
            }
            try
            {
                using (HttpWebResponse res = (HttpWebResponse)request.GetResponse())
                {
                    // Only status 200 with a response stream produces a parser; any other outcome
                    // falls through to the null return.
                    if (res.StatusCode == HttpStatusCode.OK && res.GetResponseStream() != null)
                    {
                        return new MultipartFormDataParser(res.GetResponseStream());
                    }
                }
            }
            catch (WebException we)
            {
                // HttpWebRequest raises WebException for error statuses; when the server sent a
                // body, it is logged with the exception so the server's reason is visible.
                if (we.Response != null)
                {
                    using (Stream stream = we.Response.GetResponseStream())
                    {
                        if (stream != null)
                        {
                            using (StreamReader streamReader = new StreamReader(stream))
                            {
                                Log.Verbose(we + "\n" + streamReader.ReadToEnd());
                            }
                        }
                    }
                }
                else
                {
                    Log.Verbose(we.ToString());
                }
            }
            catch (Exception e)
            {
                // Any other failure while getting or parsing the response is logged as an error
                // and also ends in null.
                Log.Error(e);
            }
            finally
            {
                parameters.Remove(RequestParam.Action);
            }

            return null;
        }
        /// <summary>
        /// Returns true only when a Hello request carrying the agent key gets status 200; any
        /// exception, including a WebException for an error status or a failed connection, is
        /// logged at Info level and gives false.
        /// </summary>
        internal static bool IsHostAvailable(string url, Guid agentKey)
        {
            Dictionary<RequestParam, string> parameters = new Dictionary<RequestParam, string>();
            try
            {
                parameters.Add(RequestParam.Action, RequestAction.Hello.ToString());
                parameters.Add(RequestParam.AgentKey, agentKey.ToString());
                // With null cookies the private Send does not read the response itself, so the
                // GetResponse below is the first read of it.
                var request = Send(url, parameters, null, null);
                if (request != null)
                {
                    using (HttpWebResponse res = (HttpWebResponse)request.GetResponse())
                    {
                        if (res.StatusCode == HttpStatusCode.OK)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                Log.Info("Host not available: " + url + ". Reason: " + e.Message);
                return false;
            }
            finally
            {
                parameters.Remove(RequestParam.Action);
            }
        }

        /// <summary>
        /// Traced for one parameter Action=Hello, no files and boundary B: --B, CRLF,
        /// Content-Disposition: form-data; name="Action"; CRLF, a blank line, Hello, then
        /// Environment.NewLine and the trailer --B--. Field names come from each enum key's
        /// ToString.
        /// </summary>
        internal static byte[] GetMultipartFormData(
            Dictionary<RequestParam, string> parameters, 
            Dictionary<RequestFile, byte[]> files,
            string requestReference)
        {
            Stream memStream = new MemoryStream();
            try
            {
                var encoding = System.Text.Encoding.UTF8;
                var newlineBytes = encoding.GetBytes(Environment.NewLine);
                // Records whether a part has been written, so the separating newline goes before
                // every part except the first.
                var beenHere = false;
                if (parameters != null)
                {
                    foreach (KeyValuePair<RequestParam, string> param in parameters)
                    {
                        if (beenHere)
                        {
                            // Separators between parts use Environment.NewLine, which is CRLF on
                            // Windows and LF elsewhere, while the part headers use literal CRLF.
                            memStream.Write(newlineBytes, 0, encoding.GetByteCount(Environment.NewLine));
                        }
                        beenHere = true;

                        var formitem = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\";\r\n\r\n",requestReference,param.Key);
                        var formitembytes = encoding.GetBytes(formitem);
                        memStream.Write(formitembytes, 0, encoding.GetByteCount(formitem));
                        
                        var valueBytes = encoding.GetBytes(param.Value);
                        memStream.Write(valueBytes, 0, valueBytes.Length);;
                    }
                }
                if (files != null)
                {
                    foreach (KeyValuePair<RequestFile, byte[]> param in files)
                    {
                        if (beenHere)
                        {
                            memStream.Write(newlineBytes, 0, encoding.GetByteCount(Environment.NewLine));
                        }
                        beenHere = true;

                        // File parts use the RequestFile key as both the field name and the file
                        // name, and each is declared as application/octet-stream.
                        string formitem = string.Format(
                            "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: application/octet-stream\r\n\r\n",
                            requestReference,param.Key,param.Key);
                        byte[] formitembytes = encoding.GetBytes(formitem);
                        memStream.Write(formitembytes, 0, encoding.GetByteCount(formitem));
                        memStream.Write(param.Value, 0, param.Value.Length);
                    }
                }
                // With no parts at all the body is only the trailer --boundary--, with no newline
                // before it.
                if (beenHere)
                {
                    memStream.Write(newlineBytes, 0, newlineBytes.Length);
                }
                var trailer = encoding.GetBytes("--" + requestReference + "--");
                memStream.Write(trailer,0, encoding.GetByteCount("--" + requestReference + "--"));
                // Rewinds so the whole body can be copied out; one Read fills the buffer because
                // MemoryStream returns all requested bytes that remain.
                memStream.Position = 0;
                var tempBuffer = new byte[memStream.Length];
                memStream.Read(tempBuffer, 0, tempBuffer.Length);
                memStream.Close();
                return tempBuffer;
            }
            finally
            {
                memStream.Dispose();
            }
        }

        /// <summary>
        /// Per-request certificate callback that accepts a certificate only when it has no SSL
        /// policy errors of any kind.
        /// </summary>
        private static bool HasNoPolicyErrors(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Posts a form with a fresh boundary and returns the request object rather than a
        /// response, so the caller reads the response itself.
        /// </summary>
        private static HttpWebRequest Send(string url,
            Dictionary<RequestParam, string> parameters,
            Dictionary<RequestFile, byte[]> files,
            CookieContainer cookies)
        {
            string requestReference = string.Format("-------------------------{0}", Guid.NewGuid());
            string contentType = @"multipart/form-data; boundary=" + requestReference;
            byte[] formData = GetMultipartFormData(parameters, files, requestReference);

            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

            // WebRequest.Create returns a different request type for schemes such as ftp, and the
            // as-cast then yields null.
            if (request == null)
            {
                throw new NullReferenceException("request is not a http request");
            }
            // Set up the request properties.
            request.Method = "POST";
            request.ContentType = contentType;
            request.ContentLength = formData.Length;
            // No proxy is used, each connection is closed after its request, and the 20000 ms
            // timeout is 20 seconds.
            request.Proxy = null;
            request.KeepAlive = false;
            request.Timeout = 20000;
            request.ServerCertificateValidationCallback = HasNoPolicyErrors;
            if (cookies != null)
            {
                request.CookieContainer = cookies;
            }
            // Send the form data to the request.
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(formData, 0, formData.Length);
                requestStream.Close();
            }

            // With a container, the response is fetched here so its cookies are stored for later
            // requests; without one, no response is read before returning.
            if (cookies != null)
            {
                cookies.Add(((HttpWebResponse) request.GetResponse()).Cookies);
            }
            
            
            return request;
        }
    }
}
