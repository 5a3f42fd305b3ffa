using System.Collections.Generic;
using System.Linq;
using GARTATRO.Models.AWS;

namespace GARTATRO.DAL
{
    /// <summary>The AWS data: VPC and EC2-Classic containers (tblAWSContainer) and their instances (tblAWSInstance).</summary>
    public class AwsRepository
    {
        /// <summary>Null when the asset is no AWS instance.</summary>
        public AwsInstance GetAwsInstanceByAssetId(int assetId)
        {
            return Utils.DataTableToList<AwsInstance>(DB.ExecuteDataset(
                "SELECT AwsInstanceId, AssetId, AwsContainerId FROM tblAWSInstance WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId))).FirstOrDefault();
        }

        public void DeleteAwsInstance(int awsInstanceId)
        {
            DB.ExecuteNonQuery("DELETE FROM tblAWSInstance WHERE AwsInstanceId = @id", DB.NewDBParameter("@id", awsInstanceId));
        }

        /// <summary>Null when the asset is no AWS container.</summary>
        public AwsContainer GetAwsContainerByAssetId(int assetId)
        {
            return Utils.DataTableToList<AwsContainer>(DB.ExecuteDataset(
                "SELECT AwsContainerId, AssetId FROM tblAWSContainer WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId))).FirstOrDefault();
        }

        public AwsContainer GetAwsContainer(int awsContainerId)
        {
            return Utils.DataTableToList<AwsContainer>(DB.ExecuteDataset(
                "SELECT AwsContainerId, AssetId FROM tblAWSContainer WHERE AwsContainerId = @id", DB.NewDBParameter("@id", awsContainerId))).FirstOrDefault();
        }

        public List<AwsNetworkInterface> GetNetworkInterfaces(int awsInstanceId)
        {
            return Utils.DataTableToList<AwsNetworkInterface>(DB.ExecuteDataset(
                "SELECT AwsNetworkInterfaceId, AwsInstanceId FROM tblAWSNetworkInterface WHERE AwsInstanceId = @id", DB.NewDBParameter("@id", awsInstanceId)));
        }

        public List<AwsVolume> GetVolumes(int awsInstanceId)
        {
            return Utils.DataTableToList<AwsVolume>(DB.ExecuteDataset(
                "SELECT AwsVolumeId, AwsInstanceId FROM tblAWSVolume WHERE AwsInstanceId = @id", DB.NewDBParameter("@id", awsInstanceId)));
        }

        /// <summary>The instance's security group links, each with its group.</summary>
        public List<AwsInstanceSecurityGroup> GetInstanceSecurityGroups(int awsInstanceId)
        {
            var links = Utils.DataTableToList<AwsInstanceSecurityGroup>(DB.ExecuteDataset(
                "SELECT AwsInstanceId, AwsSecurityGroupId FROM tblAWSInstanceSecurityGroup WHERE AwsInstanceId = @id", DB.NewDBParameter("@id", awsInstanceId)));
            foreach (var link in links)
            {
                link.AwsSecurityGroups = Utils.DataTableToList<AwsSecurityGroup>(DB.ExecuteDataset(
                    "SELECT AwsSecurityGroupId, AwsContainerId FROM tblAWSSecurityGroup WHERE AwsSecurityGroupId = @id", DB.NewDBParameter("@id", link.AwsSecurityGroupId)));
            }

            return links;
        }

        public List<AwsInstance> GetAwsInstancesByContainerId(int awsContainerId)
        {
            return Utils.DataTableToList<AwsInstance>(DB.ExecuteDataset(
                "SELECT AwsInstanceId, AssetId, AwsContainerId FROM tblAWSInstance WHERE AwsContainerId = @id", DB.NewDBParameter("@id", awsContainerId)));
        }
    }
}
