/*
 * Two-valued option where YES is 0, so default(YesNoOption) is YES.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec
{
    [ComVisible(false)]
    public enum YesNoOption
    {
        YES,
        NO
    }
}
