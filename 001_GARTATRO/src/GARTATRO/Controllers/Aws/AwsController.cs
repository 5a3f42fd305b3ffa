using System;
using System.Collections.Generic;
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

        /// <summary>
        /// The asset's container with the related sets the flags ask for; the container holds its
        /// instances (the first flag) and no other set, so the further flags load nothing.
        /// </summary>
        public AwsContainer GetAwsContainerByAssetId(int assetId, bool includeInstances, params bool[] includeOthers)
        {
            return GetAwsContainerByAssetId(assetId, includeInstances);
        }

        /// <summary>The container with its instances when includeInstances (see GetAwsContainerByAssetId); null when there is none.</summary>
        public AwsContainer GetAwsContainerByAwsContainerId(int awsContainerId, bool includeInstances, params bool[] includeOthers)
        {
            AwsContainer container = _awsRepository.GetAwsContainer(awsContainerId);
            if (container != null && includeInstances)
            {
                container.AwsInstances = _awsRepository.GetAwsInstancesByContainerId(awsContainerId);
            }

            return container;
        }

        public List<AwsNetworkInterface> GetAwsNetworkInterfacesByAwsInstanceId(int awsInstanceId)
        {
            return _awsRepository.GetNetworkInterfaces(awsInstanceId);
        }

        public List<AwsVolume> GetAwsVolumesByAwsInstanceId(int awsInstanceId)
        {
            return _awsRepository.GetVolumes(awsInstanceId);
        }

        /// <summary>The instance's security group links, each with its group.</summary>
        public List<AwsInstanceSecurityGroup> GetAwsInstanceSecurityGroupsByAwsInstanceId(int awsInstanceId)
        {
            return _awsRepository.GetInstanceSecurityGroups(awsInstanceId);
        }

        /// <summary>
        /// The asset's instance with its network interfaces, volumes and security groups as the
        /// first three flags ask; the instance holds no other set. Null when the asset is no instance.
        /// </summary>
        public AwsInstance GetAwsInstanceAndExtrasByAwsAssetId(int assetId, bool includeNetworkInterfaces, bool includeVolumes, bool includeSecurityGroups, params bool[] includeOthers)
        {
            AwsInstance instance = _awsRepository.GetAwsInstanceByAssetId(assetId);
            if (instance == null)
            {
                return null;
            }

            if (includeNetworkInterfaces)
            {
                instance.AwsNetworkInterfaces = _awsRepository.GetNetworkInterfaces(instance.AwsInstanceId);
            }
            if (includeVolumes)
            {
                instance.AwsVolumes = _awsRepository.GetVolumes(instance.AwsInstanceId);
            }
            if (includeSecurityGroups)
            {
                instance.AwsInstanceSecurityGroups = _awsRepository.GetInstanceSecurityGroups(instance.AwsInstanceId);
            }

            return instance;
        }
    }
}
