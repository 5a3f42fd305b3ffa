/*
 * Holds a proxy URL, port, optional credentials and a login name.
 */
namespace Ralvorix.Service.Domain
{
    using System.Net;

    public class ClientProxySettings
    {
        /// <summary>
        /// Credential defaults to null; Login is not set here and stays null until assigned.
        /// </summary>
        public ClientProxySettings(string url, int port, ICredentials credential = null)
        {
            this.Url = url;
            this.Port = port;
            this.Credential = credential;
        }

        public string Login { get; set; }

        public string Url { get; set; }

        public int Port { get; set; }

        public ICredentials Credential { get; set; }
    }
}
