/*
 * Reports the outcome of a PowerShell task and is hidden from COM. ScriptSucceededWithErrors is a
 * partial success, and every other member names a failure cause.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.PowerShell
{
    [ComVisible(false)]
    public enum PsTaskStatus
    {
        /// <summary>
        /// Success is the first member, so its value is 0 and an unset PsTaskStatus reads as
        /// Success; failures run from 1 to 12.
        /// </summary>
        Success,
        FailedDueToAnyReason,
        FailedDueToHostNotFound,
        FailedDueToAccessDenied,
        CouldNotAddRemoteCredentials,
        ScriptFailed,
        ScriptSucceededWithErrors,
        PowerShellNotConfiguredForRemoteAccess,
        PowerShellRequestedUrlNotAvailable,
        FailedDueToPowerShellConnectionTimeOut,
        TargetNameNotResolved,
        SslLibraryError,
        NoLogonServersAvailable
    }
}
