/*
 * Sort direction, ascending or descending; ASC is 0, so it is the default.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec
{
    [ComVisible(false)]
    public enum SortOrderEnum
    {
        ASC,
        DESC
    }
}
