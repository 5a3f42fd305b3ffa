/*
 * Holds the client calls to the asset service. Each call names the agent key and asset id, and
 * mirrors an IEchoService operation. CreateScan returns a bool where AddAssetScan returns nothing,
 * and GetUpdate takes the version as a string.
 */
using System;
using Ralvorix.Echo.Server.Domain.Enum;
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Client.ISA
{
    public interface IAssetServiceAgent
    {
        bool CreateScan(Guid agentKey, Guid assetId, byte[] content);
        AssetGroup GetAssetGroup(Guid agentKey, Guid assetId, OperatingSystemFamily operatingSystem);
        Server.Domain.Model.Client GetUpdate(Guid agentKey, Guid assetId, OperatingSystemFamily operatingSystem, string clientVersion);
        AssetStatus GetAssetStatus(Guid agentKey, Guid assetId);
    }
}
