/*
 * Starts at 1, so zero, the default value, is no member.
 */
namespace Ralvorix.Echo.Server.Domain.Enum
{
    public enum SerialsType
    {
        Microsoft = 1,
        Adobe,
        Text
    }
}
