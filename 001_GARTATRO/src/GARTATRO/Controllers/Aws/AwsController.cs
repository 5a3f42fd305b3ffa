using System;
using GARTATRO.DAL;
using GARTATRO.Models.AWS;

namespace GARTATRO.Controllers.Aws
{
    /// <summary>The AWS containers and instances that the asset pages delete.</summary>
    public class AwsController
    {
        private readonly AwsRepository _awsRepository;

        public AwsController(AwsRepository awsRepository)
        {
            _awsRepository = awsRepository ?? throw new ArgumentException("awsRepository");
        }

        /// <summary>Null when the asset is no AWS instance.</summary>
        public AwsInstance GetAwsInstanceByAwsAssetId(int assetId)
        {
            return _awsRepository.GetAwsInstanceByAssetId(assetId);
        }

        public void DeleteAwsInstanceByInstanceId(int awsInstanceId)
        {
            _awsRepository.DeleteAwsInstance(awsInstanceId);
        }

        /// <summary>
        /// The asset's container, with its instances when includeInstances; a container without
        /// a row of its own comes back empty, so that its instances are an empty list.
        /// </summary>
        public AwsContainer GetAwsContainerByAssetId(int assetId, bool includeInstances = false)
        {
            AwsContainer container = _awsRepository.GetAwsContainerByAssetId(assetId) ?? new AwsContainer { AssetId = assetId };
            if (includeInstances && container.AwsContainerId != 0)
            {
                container.AwsInstances = _awsRepository.GetAwsInstancesByContainerId(container.AwsContainerId);
            }

            return container;
        }
    }
}
