using System;
using System.Collections.Generic;
using System.Linq;
using GARTATRO.Models.Azure;

namespace GARTATRO.DAL
{
    /// <summary>The Azure data: resource groups (tblAzureResourceGroup), their virtual machines (tblAzureVirtualMachine) and network interfaces (tblAzureNetworkInterface).</summary>
    public class AzureRepository
    {
        /// <summary>0 when the asset is no Azure virtual machine.</summary>
        public int GetVirtualMachineId(int assetId)
        {
            return ToId(DB.ExecuteScalar("SELECT TOP 1 Id FROM tblAzureVirtualMachine WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId)));
        }

        /// <summary>0 when the asset is no Azure resource group.</summary>
        public int GetResourceGroupId(int assetId)
        {
            return ToId(DB.ExecuteScalar("SELECT TOP 1 Id FROM tblAzureResourceGroup WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId)));
        }

        public void SetVmIdInNetworkInterfaceToNull(int vmId)
        {
            DB.ExecuteNonQuery("UPDATE tblAzureNetworkInterface SET AzureVirtualMachineId = NULL WHERE AzureVirtualMachineId = @vmId", DB.NewDBParameter("@vmId", vmId));
        }

        public void DeleteAzureVirtualMachine(int vmId)
        {
            DB.ExecuteNonQuery("DELETE FROM tblAzureVirtualMachine WHERE Id = @vmId", DB.NewDBParameter("@vmId", vmId));
        }

        public List<AzureVirtualMachine> GetAzureVMsByResourceGroup(int resourceGroupId)
        {
            return Utils.DataTableToList<AzureVirtualMachine>(DB.ExecuteDataset(
                "SELECT Id, AssetId, AzureResourceGroupId FROM tblAzureVirtualMachine WHERE AzureResourceGroupId = @id", DB.NewDBParameter("@id", resourceGroupId)));
        }

        /// <summary>Deletes the resource group of this asset.</summary>
        public void DeleteResourceGroup(int assetId)
        {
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

        public string GetVmPublicIpAddress(int assetId)
        {
            object ip = DB.ExecuteScalar("SELECT TOP 1 tblAzureNetworkInterface.PublicIpAddress FROM tblAzureNetworkInterface INNER JOIN tblAzureVirtualMachine ON tblAzureVirtualMachine.Id = tblAzureNetworkInterface.AzureVirtualMachineId "
                                         + "WHERE tblAzureVirtualMachine.AssetId = @assetId AND tblAzureNetworkInterface.PublicIpAddress IS NOT NULL", DB.NewDBParameter("@assetId", assetId));
            return ip == null || ip == DBNull.Value ? null : ip.ToString();
        }

        private static int ToId(object id)
        {
            return id == null || id == DBNull.Value ? 0 : Convert.ToInt32(id);
        }
    }
}
