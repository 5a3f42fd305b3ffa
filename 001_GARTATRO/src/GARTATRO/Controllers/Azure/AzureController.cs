using System;
using System.Collections.Generic;
using GARTATRO.DAL;
using GARTATRO.Models.Azure;

namespace GARTATRO.Controllers.Azure
{
    /// <summary>The Azure resource groups and virtual machines that the asset pages delete.</summary>
    public class AzureController
    {
        private readonly AzureRepository _azureRepository;

        public AzureController(AzureRepository azureRepository)
        {
            _azureRepository = azureRepository ?? throw new ArgumentException("azureRepository");
        }

        public int GetVirtualMachineId(int assetId)
        {
            return _azureRepository.GetVirtualMachineId(assetId);
        }

        public void SetVmIdInNetworkInterfaceToNull(int vmId)
        {
            _azureRepository.SetVmIdInNetworkInterfaceToNull(vmId);
        }

        public void DeleteAzureVirtualMachine(int vmId)
        {
            _azureRepository.DeleteAzureVirtualMachine(vmId);
        }

        public int GetResourceGroupId(int assetId)
        {
            return _azureRepository.GetResourceGroupId(assetId);
        }

        public List<AzureVirtualMachine> GetAzureVMsByResourceGroup(int resourceGroupId)
        {
            return _azureRepository.GetAzureVMsByResourceGroup(resourceGroupId);
        }

        public void DeleteResourceGroup(int assetId)
        {
            _azureRepository.DeleteResourceGroup(assetId);
        }

        /// <summary>Null when the asset is no Azure resource group.</summary>
        public ResourceGroup GetResourceGroupByAssetId(int assetId)
        {
            return _azureRepository.GetResourceGroupByAssetId(assetId);
        }

        /// <summary>Null when the asset is no Azure virtual machine.</summary>
        public AzureVirtualMachine GetVmByAssetId(int assetId)
        {
            return _azureRepository.GetVmByAssetId(assetId);
        }

        /// <summary>The public IP address of the virtual machine's network interfaces; null when it has none.</summary>
        public string GetAzureVmPublicIpAddress(int assetId)
        {
            return _azureRepository.GetVmPublicIpAddress(assetId);
        }
    }
}
