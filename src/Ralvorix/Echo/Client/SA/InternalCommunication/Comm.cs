using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Ralvorix.Echo.Client.ISA;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain.Enum;
using System.Net.NetworkInformation;

namespace Ralvorix.Echo.Client.SA.InternalCommunication
{
    /// <summary>
    /// Static entry point for internal communication; Send and UrlCheck pass straight to
    /// PrivateComm.
    /// </summary>
    public static class Comm
    {
        public static HttpMultipartParser.MultipartFormDataParser Send(string url, RequestAction action,
            Dictionary<RequestParam, string> parameters = null, Dictionary<RequestFile, byte[]> files = null, CookieContainer cookieJar = null)
        {
            return PrivateComm.Send(url, action, parameters, files, cookieJar);
        }
        
        public static bool UrlCheck(string url, Guid agentKey)
        {
            return PrivateComm.IsHostAvailable(url, agentKey);
        }

        /// <summary>
        /// Creates a communication sender directed to an endpoint in the intranet of the scanning server
        /// </summary>
        /// <param name="endpoints">The list of endpoints to try. Normally one, unless there are multiple endpoints</param>
        /// <param name="relayEndpoint">Relay Endpoint</param>
        /// <param name="assetId">The assetId</param>
        /// <param name="agentKey">The echo agentKey</param>
        /// <param name="operatingSystem">The targeted operating system.</param>
        /// <param name="relayOnly"> Specifies if communication sender must ignore internal endpoints </param>
        /// <returns>A ICommunicationSender that can be used to communicate</returns>
        public static ICommunicationSender CreateReachableEndPoint(List<string> endpoints, string relayEndpoint, Guid assetId, Guid agentKey, OperatingSystemFamily operatingSystem, bool relayOnly)
        {
            if (assetId != Guid.Empty)
            {
                Log.Info($"Detecting internal endpoints for assetId {assetId}");
            }

            // With no network, callers get null and must handle it.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                Log.Error("Internal communication cannot be established because NetworkInterface is not available");
                return null;
            }

            if (!relayOnly)
            {
                // Each endpoint is tried as given, then its host on port 8421.
                List<string> externalEndpoints = endpoints.Select(a => new UriBuilder(a) { Port = 8421 }.Uri.GetLeftPart(UriPartial.Authority)).ToList();

                foreach (string endpoint in endpoints.Concat(externalEndpoints).ToList())
                {
                    string endpointUrl = endpoint + "/EchoInternalService.svc";

                    // The first endpoint that answers wins; later ones are not probed.
                    if (UrlCheck(endpointUrl, Guid.Empty))
                    {
                        Log.Verbose("Endpoint " + endpointUrl + " is reachable.");
                        return new InternalCommunicationSender(endpointUrl, agentKey, operatingSystem);
                    }

                    Log.Warning("Endpoint " + endpointUrl + " is NOT reachable. We will try as a last resource.");
                }
            }

            // The relay is chosen without probing it, whether relayOnly is set or no internal
            // endpoint answered.
            if (agentKey != Guid.Empty)
            {
                 Log.Verbose("Endpoint " + relayEndpoint + " is reachable.");
                return new RelayCommunicationSender(
                     new AssetServiceAgent(relayEndpoint),
                     agentKey,
                     assetId,
                     operatingSystem
                 );
            }

            // Reached only when no internal endpoint was used and agentKey is empty.
            Log.Warning("Cannot create a reachable endpoint, because is relayOnly and agentKey is empty");
            return null;
        }
    }
}
