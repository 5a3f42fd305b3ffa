/*
 * Client settings: an interval limit in minutes, three relay URLs and a relay-only flag.
 */
namespace Ralvorix.Echo.Server.Domain
{
    public interface IAppSettingsClient
    {
        long IntervalLimitInMinutes { get; }
        string RelayUrl { get; }
        string RelayAccUrl { get; }
        string RelayPrd2Url { get; }
        bool RelayOnly { get; }
    }
}
