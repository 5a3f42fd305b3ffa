/*
 * Checks that a WcfServiceInvoker sends its IEchoService calls to the url it was built with, so
 * that two invokers for different relay urls each report their own remote address.
 */
using System.ServiceModel;
using Ralvorix.Echo.Client.SA.Wcf;
using Ralvorix.Echo.Server.IService;
using Xunit;

namespace Tests.Agent
{
    /// <summary>The agent's WCF invoker, as the relay's AssetServiceAgent builds one for its url.</summary>
    public class WcfServiceInvokerTests
    {
        [Fact]
        public void InvokersForTwoUrlsTalkToTheirOwnAddresses()
        {
            // Casts the service proxy to IClientChannel, which WCF channel proxies implement, and
            // returns the channel's remote address rather than calling an operation.
            string Address(string url) => new WcfServiceInvoker(url).InvokeService<IEchoService, string>(s => ((IClientChannel)s).RemoteAddress.Uri.ToString());

            Assert.Equal("https://127.0.0.1:1/relay-a", Address("https://127.0.0.1:1/relay-a"));
            Assert.Equal("https://127.0.0.1:2/relay-b", Address("https://127.0.0.1:2/relay-b"));
        }
    }
}
