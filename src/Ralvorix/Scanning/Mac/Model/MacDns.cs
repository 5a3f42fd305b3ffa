/*
 * Holds one domain name plus ServerAddresses, an untyped ArrayList that starts empty, so readers
 * must cast each element they take out.
 */
using System.Collections;
using System.Diagnostics;

namespace Ralvorix.Scanning.Mac.Model
{
    public class MacDns
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string domainName;

        public ArrayList ServerAddresses = new ArrayList();

        public string DomainName
        {
            get { return this.domainName; }
            set { this.domainName = value; }
        }
    }
}
