/*
 * Gets a communication sender by asking Comm for a reachable endpoint. It retries after a
 * configured wait until an endpoint is found or the retries run out, and then throws rather than
 * returning null.
 */
using System;
using System.Threading;
using Ralvorix.Echo.Client.IBL;
using Ralvorix.Echo.Client.ISA;
using Ralvorix.Echo.Client.SA.InternalCommunication;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Client.BL
{
    public class CommunicationFactory : ICommunicationFactory
    {
        public CommunicationFactory()
        {
        }

        public ICommunicationSender CreateCommunication(IConfigSettings settings, Guid agentKey, Guid assetId, string relayUrl, OperatingSystemFamily operatingSystem, bool relayOnly)
        {
            int cnt = 0;

            ICommunicationSender comm = Comm.CreateReachableEndPoint(settings.UrlList, relayUrl, assetId, agentKey, operatingSystem, relayOnly);
            // At least one retry runs even when RetrySendAttempts is 0, and each retry first waits
            // RetrySendTime minutes. For example, 3 attempts of 5 minutes can block this thread
            // for 15 minutes.
            while (comm==null && cnt < Math.Max(settings.RetrySendAttempts,1))
            {
                cnt++;
                Thread.Sleep(TimeSpan.FromMinutes(settings.RetrySendTime));
                comm = Comm.CreateReachableEndPoint(settings.UrlList, relayUrl, assetId, agentKey, operatingSystem, relayOnly);
            }

            // If the loop ends with no endpoint, cnt has reached max(RetrySendAttempts, 1), so
            // both tests hold and the exception is thrown.
            if (comm == null
                && cnt != 0 //whe're retrying
                && cnt >= settings.RetrySendAttempts) //the retries where not succesfull
            {
                Log.Verbose("Unreachable pages exceeded retry limit");
                throw EchoClientException.CouldNotCreateCommunicationChannel();
            }
            return comm;
        }
    }
}
