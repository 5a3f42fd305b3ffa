/*
 * Serves the Azure asset pages and overview from AzureRepository, and most methods pass straight
 * through to it. GetResourceGroupsWithSubData instead reads every table once and joins the rows in
 * memory. Disks go into data disks, and interfaces, data disks and extensions go into virtual
 * machines. Subnets go into networks and rules into security groups, and finally all of these go
 * into their resource groups by AzureResourceGroupId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARTATRO.DAL;
using GARTATRO.Models.Azure;

namespace GARTATRO.Controllers.Azure
{
    /// <summary>The Azure resource groups and virtual machines that the asset pages and the Azure overview show and delete.</summary>
    public class AzureController
    {
        private readonly AzureRepository _azureRepository;

        public AzureController(AzureRepository azureRepository)
        {
            // Null is refused with an ArgumentException, so the field is never null in later
            // calls.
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
        /// <summary>
        /// Every resource group with what it holds: its virtual machines (with their network interfaces, data
        /// disks and extensions), networks (with their subnets), disks and network security groups (with their rules).
        /// </summary>
        public List<ResourceGroup> GetResourceGroupsWithSubData()
        {
            // Loading whole tables keeps the count at ten queries however many groups or machines
            // exist; all matching below happens in memory.
            var disks = _azureRepository.GetDisks();
            var dataDisks = _azureRepository.GetDataDisks();
            foreach (var dataDisk in dataDisks)
            {
                // A data disk whose AzureDiskId has no disk row still gets a Disk object holding
                // only that id, so readers of dataDisk.Disk get no null from here.
                dataDisk.Disk = disks.FirstOrDefault(x => x.Id == dataDisk.AzureDiskId) ?? new Disk { Id = dataDisk.AzureDiskId };
            }

            // A lookup returns an empty sequence for a missing key, so a machine without
            // interfaces or extensions gets an empty list rather than null. Rows whose
            // AzureVirtualMachineId matches no machine are never attached.
            var networkInterfaces = _azureRepository.GetNetworkInterfaces().ToLookup(x => x.AzureVirtualMachineId);
            var extensions = _azureRepository.GetExtensions().ToLookup(x => x.AzureVirtualMachineId);
            var virtualMachines = _azureRepository.GetVirtualMachines();
            foreach (var virtualMachine in virtualMachines)
            {
                virtualMachine.NetworkInterfaces = networkInterfaces[virtualMachine.Id].ToList();
                // Data disks use no lookup, so each machine scans the whole data disk list.
                virtualMachine.DataDisks = dataDisks.Where(x => x.AzureVirtualMachineId == virtualMachine.Id).ToList();
                virtualMachine.Extensions = extensions[virtualMachine.Id].ToList();
            }

            var subnets = _azureRepository.GetSubnets().ToLookup(x => x.AzureNetworkId);
            var networks = _azureRepository.GetNetworks();
            foreach (var network in networks)
            {
                network.Subnets = subnets[network.Id].ToList();
            }

            var securityRules = _azureRepository.GetSecurityRules().ToLookup(x => x.AzureNetworkSecurityGroupId);
            var securityGroups = _azureRepository.GetNetworkSecurityGroups();
            foreach (var securityGroup in securityGroups)
            {
                securityGroup.SecurityRules = securityRules[securityGroup.Id].ToList();
            }

            var resourceGroups = _azureRepository.GetResourceGroups();
            foreach (var resourceGroup in resourceGroups)
            {
                // Each set is filtered by AzureResourceGroupId, so a row whose group id matches no
                // resource group appears in none. For example, machines in groups 1, 1 and 2 give
                // group 1 two machines and group 2 one.
                resourceGroup.VirtualMachines = virtualMachines.Where(x => x.AzureResourceGroupId == resourceGroup.Id).ToList();
                resourceGroup.Networks = networks.Where(x => x.AzureResourceGroupId == resourceGroup.Id).ToList();
                resourceGroup.Disks = disks.Where(x => x.AzureResourceGroupId == resourceGroup.Id).ToList();
                resourceGroup.NetworkSecurityGroups = securityGroups.Where(x => x.AzureResourceGroupId == resourceGroup.Id).ToList();
            }

            return resourceGroups;
        }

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
