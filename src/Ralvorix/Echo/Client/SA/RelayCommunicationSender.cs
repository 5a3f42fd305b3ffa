/*
 * Implements ICommunicationSender by passing each call to an AssetServiceAgent along with the
 * agent key, asset id and operating system, which are kept in plain properties.
 */
using Ralvorix.Echo.Client.ISA;
using Ralvorix.Echo.Server.Domain.Enum;
using System;
using System.IO;

namespace Ralvorix.Echo.Client.SA
{
    public class RelayCommunicationSender : ICommunicationSender
    {
        private readonly AssetServiceAgent _serviceAgent;
        private Guid _agentKey;
        private Guid _assetId;
        private OperatingSystemFamily _operatingSystem;

        public RelayCommunicationSender(AssetServiceAgent serviceAgent, Guid agentKey, Guid assetId,
            OperatingSystemFamily operatingSystem)
        {
            _serviceAgent = serviceAgent;
            AgentKey = agentKey;
            AssetId = assetId;
            OperatingSystem = operatingSystem;
        }

        public Guid AgentKey
        {
            get { return _agentKey; }
            set { _agentKey = value; }
        }

        public Guid AssetId
        {
            get { return _assetId; }
            set { _assetId = value; }
        }

        public OperatingSystemFamily OperatingSystem
        {
            get { return _operatingSystem; }
            set { _operatingSystem = value; }
        }

        public AssetStatus GetAssetStatus()
        {
            return _serviceAgent.GetAssetStatus(AgentKey, AssetId);
        }

        public string GetConfigFile()
        {
            var configFile = _serviceAgent.GetAssetGroup(AgentKey, AssetId, OperatingSystem);
            // A missing asset group or an empty Config gives null here, unlike the empty string
            // InternalCommunicationSender returns; otherwise the bytes are decoded as UTF-8.
            if (configFile?.Config == null || configFile.Config.Length == 0)
            {
                return null;
            }
            return System.Text.Encoding.UTF8.GetString(configFile.Config);
        }

        public bool CreateAndSendScan(byte[] content)
        {
            // The agent's boolean result is returned unchanged.
            return _serviceAgent.CreateScan(AgentKey, AssetId, content);
        }

        public MemoryStream UpdateClient(string dalteLorVersion)
        {
            // The update result is cast to WindowsClient, so a result of any other type throws
            // InvalidCastException.
            var client = (Server.Domain.Model.WindowsClient)_serviceAgent.GetUpdate(AgentKey, AssetId, OperatingSystem, dalteLorVersion);
            // Without client file bytes the caller gets null; otherwise the bytes are wrapped in a
            // new MemoryStream positioned at the start.
            if (client.ClientFile == null)
            {
                return null;
            }
            return new MemoryStream(client.ClientFile);
        }
    }
}
