/*
 * Reads the AWS tables one level at a time, each method taking the id of its parent. A container
 * leads to its subnets (then their IPv6 blocks) and its security groups (then their permissions
 * and IP ranges). An instance leads to its interfaces, volumes and links to security groups. Each
 * link's AwsSecurityGroupId then goes to GetAwsSecurityGroupsById. Lists come sorted on a natural
 * key where the SQL has an ORDER BY.
 */
using System.Collections.Generic;
using System.Linq;
using GARTATRO.Models.AWS;

namespace GARTATRO.DAL
{
    /// <summary>
    /// The AWS data: VPC and EC2-Classic containers (tblAWSContainer) with their subnets and security groups,
    /// their instances (tblAWSInstance) with their interfaces, volumes and security group links.
    /// </summary>
    public class AwsRepository
    {
        /// <summary>Null when the asset is no AWS instance.</summary>
        public AwsInstance GetAwsInstanceByAssetId(int assetId)
        {
            // SELECT * takes every column of the instance row; when several rows share the asset,
            // FirstOrDefault keeps the first one returned.
            return Utils.DataTableToList<AwsInstance>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSInstance WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId))).FirstOrDefault();
        }

        public void DeleteAwsInstance(int awsInstanceId)
        {
            // This statement deletes from tblAWSInstance only; it names no interface, volume or
            // link row.
            DB.ExecuteNonQuery("DELETE FROM tblAWSInstance WHERE AwsInstanceId = @id", DB.NewDBParameter("@id", awsInstanceId));
        }

        /// <summary>Null when the asset is no AWS container.</summary>
        public AwsContainer GetAwsContainerByAssetId(int assetId)
        {
            // Only AwsContainerId and AssetId are selected, so these container objects carry no
            // other column.
            return Utils.DataTableToList<AwsContainer>(DB.ExecuteDataset(
                "SELECT AwsContainerId, AssetId FROM tblAWSContainer WHERE AssetId = @assetId", DB.NewDBParameter("@assetId", assetId))).FirstOrDefault();
        }

        public List<AwsInstance> GetAwsInstancesByContainerId(int awsContainerId)
        {
            // SELECT * with no ORDER BY, so the instances come in whatever order the database
            // returns them.
            return Utils.DataTableToList<AwsInstance>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSInstance WHERE AwsContainerId = @id", DB.NewDBParameter("@id", awsContainerId)));
        }

        public AwsContainer GetAwsContainerById(int awsContainerId)
        {
            return Utils.DataTableToList<AwsContainer>(DB.ExecuteDataset(
                "SELECT AwsContainerId, AssetId FROM tblAWSContainer WHERE AwsContainerId = @id", DB.NewDBParameter("@id", awsContainerId))).FirstOrDefault();
        }

        public List<AwsNetworkInterface> GetAwsNetworkInterfacesByInstanceId(int awsInstanceId)
        {
            return Utils.DataTableToList<AwsNetworkInterface>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSNetworkInterface WHERE AwsInstanceId = @id ORDER BY NetworkInterfaceId", DB.NewDBParameter("@id", awsInstanceId)));
        }

        public List<AwsVolume> GetAwsVolumesByInstanceId(int awsInstanceId)
        {
            return Utils.DataTableToList<AwsVolume>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSVolume WHERE AwsInstanceId = @id ORDER BY VolumeId", DB.NewDBParameter("@id", awsInstanceId)));
        }

        public List<AwsInstanceSecurityGroup> GetAwsInstanceSecurityGroupsByInstanceId(int awsInstanceId)
        {
            // Returns only the pairs of ids, with no group details; each AwsSecurityGroupId is
            // looked up separately.
            return Utils.DataTableToList<AwsInstanceSecurityGroup>(DB.ExecuteDataset(
                "SELECT AwsInstanceId, AwsSecurityGroupId FROM tblAWSInstanceSecurityGroup WHERE AwsInstanceId = @id", DB.NewDBParameter("@id", awsInstanceId)));
        }

        public List<AwsSecurityGroup> GetAwsSecurityGroupsById(int awsSecurityGroupId)
        {
            // Returns a list instead of one group; it is empty when no group has the id.
            return Utils.DataTableToList<AwsSecurityGroup>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSSecurityGroup WHERE AwsSecurityGroupId = @id", DB.NewDBParameter("@id", awsSecurityGroupId)));
        }

        public List<AwsSecurityGroup> GetAwsSecurityGroupsByContainerId(int awsContainerId)
        {
            return Utils.DataTableToList<AwsSecurityGroup>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSSecurityGroup WHERE AwsContainerId = @id ORDER BY GroupId", DB.NewDBParameter("@id", awsContainerId)));
        }

        public List<AwsSecurityGroupPermission> GetAwsSecurityGroupPermissionsBySecurityGroupId(int awsSecurityGroupId)
        {
            // Sorted by FromPort, so the permissions list in ascending port order.
            return Utils.DataTableToList<AwsSecurityGroupPermission>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSSecurityGroupPermission WHERE AwsSecurityGroupId = @id ORDER BY FromPort", DB.NewDBParameter("@id", awsSecurityGroupId)));
        }

        public List<AwsSecurityGroupPermissionIpRange> GetAwsSecurityGroupPermissionIpRangesByPermissionId(int awsSecurityGroupPermissionId)
        {
            return Utils.DataTableToList<AwsSecurityGroupPermissionIpRange>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSSecurityGroupPermissionIpRange WHERE AwsSecurityGroupPermissionId = @id ORDER BY CidrIp", DB.NewDBParameter("@id", awsSecurityGroupPermissionId)));
        }

        public List<AwsSubnet> GetAwsSubnetsByContainerId(int awsContainerId)
        {
            return Utils.DataTableToList<AwsSubnet>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSSubnet WHERE AwsContainerId = @id ORDER BY SubnetId", DB.NewDBParameter("@id", awsContainerId)));
        }

        public List<AwsSubnetIpv6CidrBlock> GetAwsSubnetIpv6CidrBlocksBySubnetId(int awsSubnetId)
        {
            // Sorted by Ipv6CidrBlock as text.
            return Utils.DataTableToList<AwsSubnetIpv6CidrBlock>(DB.ExecuteDataset(
                "SELECT * FROM tblAWSSubnetIpv6CidrBlock WHERE AwsSubnetId = @id ORDER BY Ipv6CidrBlock", DB.NewDBParameter("@id", awsSubnetId)));
        }
    }
}
