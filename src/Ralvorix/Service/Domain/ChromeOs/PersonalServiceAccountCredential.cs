/*
 * Maps a JSON service account credential document onto properties through Newtonsoft.Json. Each
 * JsonProperty attribute names the snake_case key that is read from or written to the JSON.
 */
namespace Ralvorix.Service.Domain.ChromeOs
{
    using Newtonsoft.Json;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class PersonalServiceAccountCredential
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("project_id")]
        public string ProjectId { get; set; }

        [JsonProperty("private_key_id")]
        public string PrivateKeyId { get; set; }

        /// <summary>
        /// Holds the key material exactly as it appears in the JSON, since nothing in this class
        /// encrypts or transforms it.
        /// </summary>
        [JsonProperty("private_key")]
        public string PrivateKey { get; set; }

        [JsonProperty("client_email")]
        public string ClientEmail { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("auth_uri")]
        public string AuthUri { get; set; }

        [JsonProperty("token_uri")]
        public string TokenUri { get; set; }

        [JsonProperty("auth_provider_x509_cert_url")]
        public string AuthProviderX509CertUrl { get; set; }

        [JsonProperty("client_x509_cert_url")]
        public string ClientX509CertUrl { get; set; }
    }
}
