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
    }
}
