/*
 * Pairs a time with a text result for one diagnostics record: LastRun is a DateTime that reads as
 * DateTime.MinValue until set, while Result starts null.
 */
using System;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacDiagnostics
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime lastRun;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string result;

        public DateTime LastRun
        {
            get { return this.lastRun; }
            set { this.lastRun = value; }
        }
        public string Result
        {
            get { return this.result; }
            set { this.result = value; }
        }
    }
}
