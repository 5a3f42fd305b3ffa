/*
 * Whether a trigger fires after or before its event; After is 0.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec
{
    [ComVisible(false)]
    public enum TriggerType
    {
        After,
        Before
    }
}
