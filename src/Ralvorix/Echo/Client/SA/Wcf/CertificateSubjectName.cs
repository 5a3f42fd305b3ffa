using System.Security.Cryptography.X509Certificates;

namespace Ralvorix.Echo.Client.SA.Wcf
{
    /// <summary>
    /// The subject name of a server certificate, as the channel checks it.
    /// </summary>
    public class CertificateSubjectName
    {
        public CertificateSubjectName(X509Certificate certificate)
        {
            Name = certificate.Subject;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
