using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ralvorix.Echo.Server.Domain.Dto;
using System.ServiceModel;
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Server.IService
{
    /// <summary>
    /// An empty namespace keeps the contract names unqualified on the wire, so clients must use the
    /// same setting.
    /// </summary>
    [ServiceContract(Namespace = "")]
    [ComVisible(false)]
    public interface IEchoConfigurationService
    {
        [OperationContract]
        void DeleteAssetScanData(Guid relayKey,
            List<Guid> assetDataIds);

        /// <summary>
        /// Applies changed assets and asset groups for one relay in one call.
        /// </summary>
        [OperationContract]
        void UpdateConfiguration(Guid relayKey, List<AssetInfo> updatedAssets, List<AssetGroupInfo> updatedAssetGroups);

        [OperationContract]
        Company GetCompany(Guid relayKey);

        [OperationContract]
        List<AssetData> GetAssetData(Guid relayKey);

        /// <summary>
        /// This service method verifies the relays that are given and returns the access that they are granted.
        /// </summary>
        /// <param name="relayKey">The relay key used to identify if it's allowed to send scans and retrieve updates.</param>
        /// <param name="licenseKey">The Ralvorix license key.</param>
        /// <returns>The access that the relay is granted to use Echo.</returns>
        [OperationContract]
        VerifyRelayDto VerifyRelay(
            Guid relayKey,
            string licenseKey);

        /// <summary>
        /// This service method overrides the relays that are given and returns the access that they are granted.
        /// </summary>
        /// <param name="relayKey">The relay key used to identify whose access should be overridden.</param>
        /// <param name="licenseKey">The Ralvorix license key.</param>
        /// <returns>The access configuration that the relay is now granted to use Echo.</returns>
        [OperationContract]
        OverrideRelayAccessDto OverrideRelayAccess(
            Guid relayKey,
            string licenseKey);

        /// <summary>
        /// Stops the relay identified by the key; the other calls for that relay key depend on its
        /// status.
        /// </summary>
        [OperationContract]
        void DisableRelay(Guid relayKey);

        [OperationContract]
        string GetVersion();
    }
}
