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

        public List<AwsInstance> GetAwsInstancesByContainerId(int awsContainerId)
        {
            return Utils.DataTableToList<AwsInstance>(DB.ExecuteDataset(
                "SELECT AwsInstanceId, AssetId, AwsContainerId FROM tblAWSInstance WHERE AwsContainerId = @id", DB.NewDBParameter("@id", awsContainerId)));
        }
    }
}
