/*
 * Row events a trigger can fire on: delete, update or insert.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec
{
    [ComVisible(false)]
    public enum TriggerEvent
    {
        Delete,
        Update,
        Insert
    }
}
