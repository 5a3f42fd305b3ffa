/*
 * Reads and trims the Azure tables. Single lookups by asset id return 0 or null when the asset is
 * not an Azure object. The Get... list methods return whole tables, each sorted by name where the
 * SQL says so, with the parent's id column (AzureResourceGroupId, AzureVirtualMachineId,
 * AzureNetworkId, AzureNetworkSecurityGroupId) for callers to link the rows. Removing a virtual
 * machine takes SetVmIdInNetworkInterfaceToNull before DeleteAzureVirtualMachine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARTATRO.Models.Azure;

namespace GARTATRO.DAL
{
    /// <summary>
    /// The Azure data: resource groups (tblAzureResourceGroup) with their networks and subnets, disks and network
    /// security groups with their rules; their virtual machines (tblAzureVirtualMachine) with their network
    /// interfaces (tblAzureNetworkInterface), data disks and extensions.
    /// </summary>
    public class AzureRepository
    {
        /// <summary>0 when the asset is no Azure virtual machine.</summary>
        public int GetVirtualMachineId(int assetId)
        {
            // TOP 1 has no ORDER BY, so if several machines share the asset, which one's Id is
            // returned is not fixed; ToId turns no row into 0.
            return ToId(DB.ExecuteScalar("SELECT TOP 1 Id FROM tblAzureVirtualMachine WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId)));
        }

        /// <summary>0 when the asset is no Azure resource group.</summary>
        public int GetResourceGroupId(int assetId)
        {
            return ToId(DB.ExecuteScalar("SELECT TOP 1 Id FROM tblAzureResourceGroup WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId)));
        }

        public void SetVmIdInNetworkInterfaceToNull(int vmId)
        {
            // Detaches every interface of the machine instead of deleting it; called before
            // DeleteAzureVirtualMachine so that no interface row still points at the deleted id.
            DB.ExecuteNonQuery("UPDATE tblAzureNetworkInterface SET AzureVirtualMachineId = NULL WHERE AzureVirtualMachineId = @vmId", DB.NewDBParameter("@vmId", vmId));
        }

        public void DeleteAzureVirtualMachine(int vmId)
        {
            // Deletes the machine row only, by its own Id and not its asset id.
            DB.ExecuteNonQuery("DELETE FROM tblAzureVirtualMachine WHERE Id = @vmId", DB.NewDBParameter("@vmId", vmId));
        }

        public List<AzureVirtualMachine> GetAzureVMsByResourceGroup(int resourceGroupId)
        {
            // Only Id, AssetId and AzureResourceGroupId are selected, so these objects carry no
            // name.
            return Utils.DataTableToList<AzureVirtualMachine>(DB.ExecuteDataset(
                "SELECT Id, AssetId, AzureResourceGroupId FROM tblAzureVirtualMachine WHERE AzureResourceGroupId = @id", DB.NewDBParameter("@id", resourceGroupId)));
        }

        /// <summary>Deletes the resource group of this asset.</summary>
        public void DeleteResourceGroup(int assetId)
        {
            // Keyed by AssetId, so it deletes every resource group row of the asset; it touches no
            // machine rows.
            DB.ExecuteNonQuery("DELETE FROM tblAzureResourceGroup WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId));
        }

        public ResourceGroup GetResourceGroupByAssetId(int assetId)
        {
            return Utils.DataTableToList<ResourceGroup>(DB.ExecuteDataset(
                "SELECT Id, AssetId FROM tblAzureResourceGroup WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId))).FirstOrDefault();
        }

        public AzureVirtualMachine GetVmByAssetId(int assetId)
        {
            return Utils.DataTableToList<AzureVirtualMachine>(DB.ExecuteDataset(
                "SELECT Id, AssetId, AzureResourceGroupId FROM tblAzureVirtualMachine WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId))).FirstOrDefault();
        }

        public List<ResourceGroup> GetResourceGroups()
        {
            return Utils.DataTableToList<ResourceGroup>(DB.ExecuteDataset("SELECT Id, AssetId, Name, SubscriptionId FROM tblAzureResourceGroup ORDER BY Name"));
        }

        public List<AzureVirtualMachine> GetVirtualMachines()
        {
            // Unlike the lookups by asset or group, this list also carries Name.
            return Utils.DataTableToList<AzureVirtualMachine>(DB.ExecuteDataset("SELECT Id, AssetId, AzureResourceGroupId, Name FROM tblAzureVirtualMachine ORDER BY Name"));
        }

        public List<NetworkInterface> GetNetworkInterfaces()
        {
            return Utils.DataTableToList<NetworkInterface>(DB.ExecuteDataset("SELECT Id, AzureVirtualMachineId, Name, PublicIpAddress FROM tblAzureNetworkInterface ORDER BY Name"));
        }

        public List<Extension> GetExtensions()
        {
            return Utils.DataTableToList<Extension>(DB.ExecuteDataset("SELECT Id, AzureVirtualMachineId, Name FROM tblAzureExtension ORDER BY Name"));
        }

        public List<Disk> GetDisks()
        {
            return Utils.DataTableToList<Disk>(DB.ExecuteDataset("SELECT Id, AzureResourceGroupId, Name FROM tblAzureDisk ORDER BY Name"));
        }

        public List<DataDisk> GetDataDisks()
        {
            // A link table of machine id and disk id pairs, with no ORDER BY; it joins
            // GetVirtualMachines to GetDisks.
            return Utils.DataTableToList<DataDisk>(DB.ExecuteDataset("SELECT AzureVirtualMachineId, AzureDiskId FROM tblAzureVirtualMachineDataDisk"));
        }

        public List<Network> GetNetworks()
        {
            return Utils.DataTableToList<Network>(DB.ExecuteDataset("SELECT Id, AzureResourceGroupId, Name FROM tblAzureNetwork ORDER BY Name"));
        }

        public List<Subnet> GetSubnets()
        {
            return Utils.DataTableToList<Subnet>(DB.ExecuteDataset("SELECT Id, AzureNetworkId, Name FROM tblAzureSubnet ORDER BY Name"));
        }

        public List<NetworkSecurityGroup> GetNetworkSecurityGroups()
        {
            return Utils.DataTableToList<NetworkSecurityGroup>(DB.ExecuteDataset("SELECT Id, AzureResourceGroupId, Name FROM tblAzureNetworkSecurityGroup ORDER BY Name"));
        }

        public List<SecurityRule> GetSecurityRules()
        {
            return Utils.DataTableToList<SecurityRule>(DB.ExecuteDataset("SELECT Id, AzureNetworkSecurityGroupId, Name FROM tblAzureSecurityRule ORDER BY Name"));
        }

        public string GetVmPublicIpAddress(int assetId)
        {
            // Only interfaces with a non-null PublicIpAddress count, and TOP 1 takes one of them
            // when the machine has several.
            object ip = DB.ExecuteScalar("SELECT TOP 1 tblAzureNetworkInterface.PublicIpAddress FROM tblAzureNetworkInterface INNER JOIN tblAzureVirtualMachine ON tblAzureVirtualMachine.Id = tblAzureNetworkInterface.AzureVirtualMachineId "
                                         + "WHERE tblAzureVirtualMachine.AssetId = @assetId AND tblAzureNetworkInterface.PublicIpAddress IS NOT NULL", DB.NewDBParameter("@assetId", assetId));
            // No interface, or none with an address, gives null instead of an empty string.
            return ip == null || ip == DBNull.Value ? null : ip.ToString();
        }

        /// <summary>
        /// Turns a scalar result into an id: null or DBNull (no row) gives 0, and a boxed 42 gives
        /// 42.
        /// </summary>
        private static int ToId(object id)
        {
            return id == null || id == DBNull.Value ? 0 : Convert.ToInt32(id);
        }
    }
}
