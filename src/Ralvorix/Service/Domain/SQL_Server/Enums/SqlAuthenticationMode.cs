/*
 * SQL Server login mode, either Windows only or mixed; Unknown is 0, the default.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.SQL_Server.Enums
{
    [ComVisible(false)]
    public enum SqlAuthenticationMode
    {
        Unknown = 0,
        Windows = 1,
        Mixed = 2
    }
}
