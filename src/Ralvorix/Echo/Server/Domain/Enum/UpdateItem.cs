/*
 * Enabled is 1, Deleted 2 and Group 3; the default zero is no member.
 */
namespace Ralvorix.Echo.Server.Domain.Enum
{
    public enum UpdateItem
    {
        Enabled = 1,
        Deleted,
        Group
    }
}
