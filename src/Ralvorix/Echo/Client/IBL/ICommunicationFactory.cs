/*
 * Builds the server sender from config, agent key, asset id, relay address, OS family and
 * relay-only flag.
 */
using System;
using Ralvorix.Echo.Client.ISA;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Client.IBL
{
    public interface ICommunicationFactory
    {
        ICommunicationSender CreateCommunication(IConfigSettings settings, Guid agentKey, Guid assetId, string relayUrl, OperatingSystemFamily operatingSystem, bool relayOnly);
    }
}
