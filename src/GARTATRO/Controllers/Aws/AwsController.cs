/*
 * Builds AWS instance and container object graphs for the asset pages from AwsRepository queries.
 * Each public getter fetches one root row and hands it to FillInstance or FillContainer. Those
 * methods attach child collections only for the flags passed in. Security groups go one step
 * further through FillSecurityGroups, which adds permissions and their IP ranges. Every attached
 * set costs its own repository call per parent, so the number of queries grows with the flags and
 * with the rows at each level, and the controller keeps no state beyond its repository.
 */
using System;
using System.Collections.Generic;
using GARTATRO.DAL;
using GARTATRO.Models.AWS;

namespace GARTATRO.Controllers.Aws
{
    /// <summary>The AWS containers and instances that the asset pages show and delete.</summary>
    public class AwsController
    {
        /// <summary>
        /// Every read and delete goes through this repository; it is set once in the constructor
        /// and is never null afterwards.
        /// </summary>
        private readonly AwsRepository _awsRepository;

        public AwsController(AwsRepository awsRepository)
        {
            // A null repository is rejected here with an ArgumentException naming the parameter,
            // so no later call has to check it.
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
        /// The asset's EC2 instance with the extras asked for: its security group links (each group with
        /// its permissions and their IP ranges when includeSecurityGroupPermissions), interfaces and
        /// volumes, and its container (with the container's subnets, their IPv6 blocks, its security
        /// groups and its instances). Null when the asset is no AWS instance.
        /// </summary>
        public AwsInstance GetAwsInstanceAndExtrasByAwsAssetId(int assetId, bool includeSecurityGroups, bool includeNetworkInterfaces,
            bool includeVolumes, bool includeContainer, bool includeContainerSubnets, bool includeContainerSubnetIpv6CidrBlocks,
            bool includeContainerSecurityGroups, bool includeContainerInstances, bool includeSecurityGroupPermissions)
        {
            AwsInstance instance = _awsRepository.GetAwsInstanceByAssetId(assetId);
            if (instance == null)
            {
                return null;
            }

            // The IP ranges of the instance's permissions follow includeSecurityGroupPermissions,
            // as there is no separate flag for them. Permissions are only loaded at all when
            // includeSecurityGroups is also set, because FillInstance fetches the links only under
            // that flag.
            FillInstance(instance, includeNetworkInterfaces, includeVolumes, includeSecurityGroups, includeSecurityGroupPermissions,
                includeSecurityGroupPermissions);
            if (includeContainer)
            {
                // The container is read again by its id rather than taken from the instance. Its
                // own instances come without interfaces, volumes or security groups, because those
                // instance-level flags keep their false defaults here. Its security groups get
                // permissions and IP ranges under the single permissions flag, and AwsContainer
                // ends up null when AwsContainerId points to no row.
                instance.AwsContainer = GetAwsContainerByAwsContainerId(instance.AwsContainerId, includeContainerInstances, includeContainerSubnets,
                    includeContainerSubnetIpv6CidrBlocks, includeContainerSecurityGroups, includeSecurityGroupPermissions,
                    includeSecurityGroupPermissions);
            }

            return instance;
        }

        public List<AwsNetworkInterface> GetAwsNetworkInterfacesByAwsInstanceId(int awsInstanceId)
        {
            return _awsRepository.GetAwsNetworkInterfacesByInstanceId(awsInstanceId);
        }

        public List<AwsVolume> GetAwsVolumesByAwsInstanceId(int awsInstanceId)
        {
            return _awsRepository.GetAwsVolumesByInstanceId(awsInstanceId);
        }

        /// <summary>The instance's security group links, each with its group, the group's permissions and their IP ranges.</summary>
        public List<AwsInstanceSecurityGroup> GetAwsInstanceSecurityGroupsByAwsInstanceId(int awsInstanceId)
        {
            return GetInstanceSecurityGroups(awsInstanceId, true, true);
        }

        /// <summary>
        /// The asset's container, with the sets asked for: its instances (each with its interfaces,
        /// volumes and security group links), subnets (with their IPv6 blocks) and security groups
        /// (with their permissions and IP ranges). A container without a row of its own comes back
        /// empty, so that its sets are empty lists.
        /// </summary>
        public AwsContainer GetAwsContainerByAssetId(int assetId, bool includeInstances = false, bool includeSubnets = false,
            bool includeSubnetIpv6CidrBlocks = false, bool includeSecurityGroups = false, bool includeSecurityGroupPermissions = false,
            bool includeSecurityGroupPermissionIpRanges = false, bool includeInstanceNetworkInterfaces = false, bool includeInstanceVolumes = false,
            bool includeInstanceSecurityGroups = false, bool includeInstanceSecurityGroupPermissions = false,
            bool includeInstanceSecurityGroupPermissionIpRanges = false)
        {
            // A missing container row is replaced by a stub carrying only the asset id, so this
            // method never returns null. The stub's AwsContainerId stays 0, which FillContainer
            // treats as nothing to load.
            AwsContainer container = _awsRepository.GetAwsContainerByAssetId(assetId) ?? new AwsContainer { AssetId = assetId };
            return FillContainer(container, includeInstances, includeSubnets, includeSubnetIpv6CidrBlocks, includeSecurityGroups,
                includeSecurityGroupPermissions, includeSecurityGroupPermissionIpRanges, includeInstanceNetworkInterfaces, includeInstanceVolumes,
                includeInstanceSecurityGroups, includeInstanceSecurityGroupPermissions, includeInstanceSecurityGroupPermissionIpRanges);
        }

        /// <summary>As GetAwsContainerByAssetId, by the container's own id; null when there is no such container.</summary>
        public AwsContainer GetAwsContainerByAwsContainerId(int awsContainerId, bool includeInstances = false, bool includeSubnets = false,
            bool includeSubnetIpv6CidrBlocks = false, bool includeSecurityGroups = false, bool includeSecurityGroupPermissions = false,
            bool includeSecurityGroupPermissionIpRanges = false, bool includeInstanceNetworkInterfaces = false, bool includeInstanceVolumes = false,
            bool includeInstanceSecurityGroups = false, bool includeInstanceSecurityGroupPermissions = false,
            bool includeInstanceSecurityGroupPermissionIpRanges = false)
        {
            AwsContainer container = _awsRepository.GetAwsContainerById(awsContainerId);
            // Unlike the asset-id lookup, a missing row here is passed on as null instead of a
            // stub.
            return container == null ? null : FillContainer(container, includeInstances, includeSubnets, includeSubnetIpv6CidrBlocks,
                includeSecurityGroups, includeSecurityGroupPermissions, includeSecurityGroupPermissionIpRanges, includeInstanceNetworkInterfaces,
                includeInstanceVolumes, includeInstanceSecurityGroups, includeInstanceSecurityGroupPermissions, includeInstanceSecurityGroupPermissionIpRanges);
        }

        private AwsContainer FillContainer(AwsContainer container, bool includeInstances, bool includeSubnets, bool includeSubnetIpv6CidrBlocks,
            bool includeSecurityGroups, bool includeSecurityGroupPermissions, bool includeSecurityGroupPermissionIpRanges,
            bool includeInstanceNetworkInterfaces, bool includeInstanceVolumes, bool includeInstanceSecurityGroups,
            bool includeInstanceSecurityGroupPermissions, bool includeInstanceSecurityGroupPermissionIpRanges)
        {
            // Zero marks the stub built in GetAwsContainerByAssetId, which has no database rows of
            // its own. Returning early avoids querying children for id 0 and leaves its
            // collections as the model created them.
            if (container.AwsContainerId == 0)
            {
                return container;
            }

            if (includeInstances)
            {
                // Each instance gets its extras through the same FillInstance used for a single
                // instance. With N instances and all three instance flags set, this costs 1 + N×3
                // queries before the lookups under the security group links are counted.
                container.AwsInstances = _awsRepository.GetAwsInstancesByContainerId(container.AwsContainerId);
                foreach (AwsInstance instance in container.AwsInstances)
                {
                    FillInstance(instance, includeInstanceNetworkInterfaces, includeInstanceVolumes, includeInstanceSecurityGroups,
                        includeInstanceSecurityGroupPermissions, includeInstanceSecurityGroupPermissionIpRanges);
                }
            }

            if (includeSubnets)
            {
                container.AwsSubnets = _awsRepository.GetAwsSubnetsByContainerId(container.AwsContainerId);
                // IPv6 blocks are only fetched inside the subnet branch, so
                // includeSubnetIpv6CidrBlocks alone does nothing.
                if (includeSubnetIpv6CidrBlocks)
                {
                    foreach (AwsSubnet subnet in container.AwsSubnets)
                    {
                        subnet.AwsSubnetIpv6CidrBlocks = _awsRepository.GetAwsSubnetIpv6CidrBlocksBySubnetId(subnet.AwsSubnetId);
                    }
                }
            }

            if (includeSecurityGroups)
            {
                container.AwsSecurityGroups = _awsRepository.GetAwsSecurityGroupsByContainerId(container.AwsContainerId);
                // The container's own groups get permissions and IP ranges through the same helper
                // as an instance's linked groups.
                FillSecurityGroups(container.AwsSecurityGroups, includeSecurityGroupPermissions, includeSecurityGroupPermissionIpRanges);
            }

            return container;
        }

        /// <summary>
        /// Each flag adds one repository call for this instance, and an unset flag leaves the
        /// matching property untouched rather than setting it to an empty list.
        /// </summary>
        private void FillInstance(AwsInstance instance, bool includeNetworkInterfaces, bool includeVolumes, bool includeSecurityGroups,
            bool includeSecurityGroupPermissions, bool includeSecurityGroupPermissionIpRanges)
        {
            if (includeNetworkInterfaces)
            {
                instance.AwsNetworkInterfaces = _awsRepository.GetAwsNetworkInterfacesByInstanceId(instance.AwsInstanceId);
            }

            if (includeVolumes)
            {
                instance.AwsVolumes = _awsRepository.GetAwsVolumesByInstanceId(instance.AwsInstanceId);
            }

            if (includeSecurityGroups)
            {
                instance.AwsInstanceSecurityGroups = GetInstanceSecurityGroups(instance.AwsInstanceId, includeSecurityGroupPermissions,
                    includeSecurityGroupPermissionIpRanges);
            }
        }

        /// <summary>
        /// Every link row is resolved to its security groups by AwsSecurityGroupId whatever the
        /// flags are, and FillSecurityGroups then adds permissions. For example, two links each
        /// resolving to one group with three permissions cost 1 + 2 + 2 + 6 = 11 queries with both
        /// flags on, and 3 with both off.
        /// </summary>
        private List<AwsInstanceSecurityGroup> GetInstanceSecurityGroups(int awsInstanceId, bool includePermissions, bool includeIpRanges)
        {
            List<AwsInstanceSecurityGroup> links = _awsRepository.GetAwsInstanceSecurityGroupsByInstanceId(awsInstanceId);
            foreach (AwsInstanceSecurityGroup link in links)
            {
                link.AwsSecurityGroups = _awsRepository.GetAwsSecurityGroupsById(link.AwsSecurityGroupId);
                FillSecurityGroups(link.AwsSecurityGroups, includePermissions, includeIpRanges);
            }

            return links;
        }

        private void FillSecurityGroups(List<AwsSecurityGroup> groups, bool includePermissions, bool includeIpRanges)
        {
            // IP ranges hang off permissions, so when permissions are off the method returns
            // before looking at includeIpRanges, and that flag alone has no effect.
            if (!includePermissions)
            {
                return;
            }

            foreach (AwsSecurityGroup group in groups)
            {
                group.AwsSecurityGroupPermissions = _awsRepository.GetAwsSecurityGroupPermissionsBySecurityGroupId(group.AwsSecurityGroupId);
                // With permissions on and IP ranges off, each group costs one query, and its
                // permissions keep whatever AwsSecurityGroupPermissionIpRanges the model starts
                // with.
                if (!includeIpRanges)
                {
                    continue;
                }

                foreach (AwsSecurityGroupPermission permission in group.AwsSecurityGroupPermissions)
                {
                    permission.AwsSecurityGroupPermissionIpRanges =
                        _awsRepository.GetAwsSecurityGroupPermissionIpRangesByPermissionId(permission.AwsSecurityGroupPermissionId);
                }
            }
        }
    }
}
