using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Ralvorix.PowerShell
{
    /// <summary>
    /// What a script run by PsRunner gave back: its status, its output objects and the text of its
    /// errors.
    /// </summary>
    public class PsScriptResult
    {
        public PsTaskStatus Status { get; set; }

        public Collection<PSObject> Items { get; set; }

        public string ErrorMessage { get; set; }
    }
}
