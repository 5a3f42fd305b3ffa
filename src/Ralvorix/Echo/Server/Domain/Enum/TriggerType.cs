/*
 * Members take values 0 to 4, so FullScan is the default.
 */
namespace Ralvorix.Echo.Server.Domain.Enum
{
    public enum TriggerType
    {
        FullScan,
        PartialScan,
        Event,
        Timed,
        TimedEvent
    }
}
