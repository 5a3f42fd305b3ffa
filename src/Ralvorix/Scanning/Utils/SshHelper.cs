/*
 * Creates a Rebex Ssh client whose settings accept any encryption and key-exchange algorithm the
 * library offers; connecting and authenticating are left to the caller.
 */
using Rebex.Net;

namespace Ralvorix.Scanning.Utils
{
    public class SshHelper
    {
        public Ssh CreateNewSsh()
        {
            Ssh ssh = new Ssh();
            SshParameters sshParameters = ssh.Settings.SshParameters;
            sshParameters.EncryptionAlgorithms = SshEncryptionAlgorithm.Any;
            sshParameters.KeyExchangeAlgorithms = SshKeyExchangeAlgorithm.Any;
            return ssh;
        }
    }
}
