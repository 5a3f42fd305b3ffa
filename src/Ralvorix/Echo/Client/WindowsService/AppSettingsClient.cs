/*
 * Supplies fixed client settings through IAppSettingsClient: each property returns a constant.
 * IntervalLimitInMinutes sets how long ServiceStart waits between scan passes.
 */
namespace Ralvorix.Echo.Client.WindowsService
{
    using Ralvorix.Echo.Server;
    using Ralvorix.Echo.Server.Domain;

    public class AppSettingsClient : IAppSettingsClient
    {
        public long IntervalLimitInMinutes => 60;

        public string RelayUrl => "https://relay.example/EchoService.svc";

        public string RelayAccUrl => "https://relay-acc.example/EchoService.svc";

        public string RelayPrd2Url => "https://relay-prd2.example/EchoService.svc";

        public bool RelayOnly => false;

        public AppSettingsClient()
        {
        }

    }
}
