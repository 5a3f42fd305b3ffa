/*
 * Defines the WCF operations an agent calls on the server: uploading a scan as bytes, asking for a
 * client update, and reading an asset's status or group configuration. Every operation identifies
 * the caller by an agent key and asset id. The contract uses an empty namespace.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Ralvorix.Echo.Server.Domain.Enum;
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Server.IService
{
    [ServiceContract(Namespace = "")]
    [ComVisible(false)]
    public interface IEchoService
    {
        [OperationContract]
        void AddAssetScan(Guid agentKey, Guid assetId, byte[] assetScan);

        /// <summary>
        /// This takes a System.Version, whereas IAssetServiceAgent.GetUpdate takes the version as a
        /// string.
        /// </summary>
        [OperationContract]
        Domain.Model.Client GetUpdate(Guid agentKey, Guid assetId, OperatingSystemFamily operatingSystem, Version version);

        [OperationContract]
        AssetStatus GetAssetStatus(Guid agentKey, Guid assetId);

        [OperationContract]
        AssetGroup GetAssetGroupConfig(Guid agentKey, Guid assetId, OperatingSystemFamily operatingSystem);
    }
}
