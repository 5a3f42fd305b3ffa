/*
 * Runs one call against a WCF service: it derives the endpoint name from the interface name, opens
 * a channel through a new ChannelFactoryManager, whose static cache is shared across instances,
 * passes the channel to the handler, and then closes it.
 */
using System;
using System.ServiceModel;

namespace Ralvorix.Echo.Client.SA.Wcf
{
    public class WcfServiceInvoker : IServiceInvoker
    {
        private readonly string url;

        public WcfServiceInvoker(string url = null)
        {
            this.url = url;
        }

        private static ChannelFactoryManager GetFactoryManager()
        {
            return new ChannelFactoryManager();
        }

        public TR InvokeService<T, TR>(Func<T, TR> invokeHandler) where T : class
        {
            // Drops the first character of the interface name, so IAssetService uses the endpoint
            // named AssetService; a null url selects that configured endpoint, otherwise the
            // address is used.
            var endpointName = typeof(T).Name.Substring(1);
            var service = GetFactoryManager().CreateChannel<T>(endpointName, url);
            var serviceObject = service as ICommunicationObject;
            try
            {
                return invokeHandler(service);
            }
            finally
            {
                try
                {
                    // A faulted channel is not closed here because the manager's Faulted handler
                    // already closes or aborts it; if Close throws, Abort is used instead.
                    if (serviceObject.State != CommunicationState.Faulted)
                    {
                        serviceObject.Close();
                    }
                }
                catch
                {
                    serviceObject.Abort();
                }
            }
        }

        public void InvokeService<T>(Action<T> invokeHandler) where T : class
        {
            var endpointName = typeof(T).Name.Substring(1);
            var service = GetFactoryManager()
                .CreateChannel<T>(endpointName, url);
            var serviceObject = service as ICommunicationObject;
            try
            {
                invokeHandler(service);
            }
            finally
            {
                try
                {
                    if (serviceObject.State != CommunicationState.Faulted)
                    {
                        serviceObject.Close();
                    }
                }
                catch
                {
                    serviceObject.Abort();
                }
            }
        }
    }
}
