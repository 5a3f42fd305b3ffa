using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Ralvorix.PowerShell
{
    /// <summary>
    /// Runs a script on a computer over PowerShell remoting, trying each credential in turn; an
    /// empty user name logs on as the current user.
    /// </summary>
    public class PsRunner
    {
        /// <summary>
        /// Throws the last connection error when no credential could run the script.
        /// </summary>
        public PsScriptResult ConnectAndExecute(string computerName, List<SecureCredentials> credentials, string script)
        {
            Exception lastError = null;
            foreach (var credential in credentials)
            {
                var connectionInfo = new WSManConnectionInfo { ComputerName = computerName };
                if (!string.IsNullOrEmpty(credential.Username))
                    connectionInfo.Credential = new PSCredential(credential.Username, credential.Password);
                try
                {
                    using (var runspace = RunspaceFactory.CreateRunspace(connectionInfo))
                    using (var powerShell = System.Management.Automation.PowerShell.Create())
                    {
                        runspace.Open();
                        powerShell.Runspace = runspace;
                        var items = powerShell.AddScript(script).Invoke();
                        return new PsScriptResult
                        {
                            Items = items,
                            Status = powerShell.HadErrors ? PsTaskStatus.ScriptSucceededWithErrors : PsTaskStatus.Success,
                            ErrorMessage = string.Join(Environment.NewLine, powerShell.Streams.Error.Select(e => e.ToString()))
                        };
                    }
                }
                catch (Exception ex)
                {
                    lastError = ex;
                }
            }
            throw lastError ?? new ArgumentException("No credentials given", nameof(credentials));
        }
    }
}
