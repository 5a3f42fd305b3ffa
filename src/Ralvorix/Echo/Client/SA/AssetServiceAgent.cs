/*
 * Forwards asset calls from the client to the Echo service over WCF. Each public method wraps one
 * IEchoService operation in a lambda and hands it to the invoker built from the constructor's URL.
 * Service failures reach the caller, except that a missing asset in GetAssetStatus becomes a
 * client-side exception.
 */
using System;
using Ralvorix.Echo.Client.ISA;
using Ralvorix.Echo.Client.SA.Wcf;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Enum;
using Ralvorix.Echo.Server.Domain.Model;
using Ralvorix.Echo.Server.IService;
using Ralvorix.Echo.Client.Tools;

namespace Ralvorix.Echo.Client.SA
{
    public class AssetServiceAgent : IAssetServiceAgent
    {
        private readonly WcfServiceInvoker wcfServiceInvoker;

        public AssetServiceAgent(string url)
        {
             this.wcfServiceInvoker= new Wcf.WcfServiceInvoker(url);
        }

        public bool CreateScan(Guid agentKey, Guid assetId, byte[] content)
        {
            // The method returns true whenever the call completes, because a failing call throws
            // rather than returning false.
            InvokeService(a => a.AddAssetScan(agentKey, assetId, content));
            
            return true;
        }

        public Ralvorix.Echo.Server.Domain.Model.Client GetUpdate(Guid agentKey, Guid assetId, OperatingSystemFamily operatingSystem, string clientVersion)
        {
            // clientVersion must parse as a Version, such as "2.1.0". A null or malformed string
            // makes the Version constructor throw.
            return InvokeService(a => a.GetUpdate(agentKey, assetId, operatingSystem, new Version(clientVersion)));
        }

        public AssetStatus GetAssetStatus(Guid agentKey, Guid assetId)
        {
            try
            {
                return InvokeService(a => a.GetAssetStatus(agentKey, assetId));
            }
            catch (EchoException e)
            {
                Log.Info(e.Message);
                // A missing asset is recognised only by comparing message text with a freshly
                // built AssetDoesNotExists exception. Any other EchoException is rethrown with its
                // stack intact.
                if (e.Message == EchoException.AssetDoesNotExists().Message) throw EchoClientException.AssetNotFound();
                throw;
            }
        }
        public AssetGroup GetAssetGroup(Guid agentKey, Guid assetId, OperatingSystemFamily operatingSystem)
        {
            return InvokeService(a => a.GetAssetGroupConfig(agentKey, assetId, operatingSystem));
        }

        private R InvokeService<R>(Func<IEchoService, R> body)
        {
            return wcfServiceInvoker.InvokeService(body);
        }

        private void InvokeService(Action<IEchoService> body)
        {
            wcfServiceInvoker.InvokeService(body);
        }
    }
}
