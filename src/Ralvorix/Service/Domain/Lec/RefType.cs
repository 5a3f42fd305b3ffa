/*
 * Bit-flag reference directions; RefAndRefBy is its own bit 2, not ReferencedBy | References,
 * which is 5.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec
{
    [Flags]
    [ComVisible(false)]
    public enum RefType
    {
        None = 0,
        ReferencedBy = 1,
        RefAndRefBy = 2,
        References = 4
    }
}
