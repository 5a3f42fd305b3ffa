/*
 * Lists date column formats: none, date with time, date only, datetime2.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec
{
    [ComVisible(false)]
    public enum DateFormat
    {
        None,
        DateTime,
        Date,
        DateTime2
    }
}
