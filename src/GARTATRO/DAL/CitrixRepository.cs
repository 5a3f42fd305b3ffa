/*
 * Reads the Citrix XenServer tables, mostly through the private List helper. That helper runs a
 * query with one integer parameter named @id. Lookups move downward from a pool (by asset) to its
 * hosts, guests, networks, storages and appliances. From a host they reach its interfaces and
 * storages, from a guest its interfaces and block devices, and from a storage its block devices
 * and disk images. The pool-wide queries join through tblCitrixHost, and tblCitrixGuest where
 * needed, because interfaces carry only a host or guest id. The orderByName flags add ORDER BY
 * Name; without it the order is whatever the database returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Models.Citrix;

namespace GARTATRO.DAL
{
    /// <summary>
    /// The Citrix XenServer data: pools (tblCitrixPool), their hosts (tblCitrixHost), guests
    /// (tblCitrixGuest), networks, interfaces, storages with their block devices and disk images,
    /// appliances, and the kinds of extra information of hosts and guests.
    /// </summary>
    public class CitrixRepository
    {
        public CitrixPool GetPoolByAssetId(int assetId)
        {
            // The pool's three storage ids can be passed on to GetStorageByStorageId; when the
            // asset is no pool the result is null.
            return List<CitrixPool>("SELECT PoolId, AssetId, DefaultStorageId, CrashDumpStorageId, SuspendImageStorageId FROM tblCitrixPool WHERE AssetId = @id", assetId).FirstOrDefault();
        }

        /// <summary>The asset of the pool's master host; null when the pool has none.</summary>
        public int? GetMasterHostAssetId(int poolAssetId)
        {
            // The inner join matches the pool's MasterHostId to a host, so no pool for the asset,
            // or no host with that id, both give null.
            object id = DB.ExecuteScalar("SELECT TOP 1 tblCitrixHost.AssetId FROM tblCitrixPool INNER JOIN tblCitrixHost ON tblCitrixHost.HostId = tblCitrixPool.MasterHostId WHERE tblCitrixPool.AssetId = @id",
                DB.NewDBParameter("@id", poolAssetId));
            return id == null || id == DBNull.Value ? (int?)null : Convert.ToInt32(id);
        }

        public List<CitrixHost> GetHostsByPoolId(int poolId, bool orderByName)
        {
            // With orderByName false, no ORDER BY is added and the hosts come in database order.
            return List<CitrixHost>("SELECT HostId, AssetId, PoolId FROM tblCitrixHost WHERE PoolId = @id" + (orderByName ? " ORDER BY Name" : ""), poolId);
        }

        public CitrixHost GetHostByAssetId(int assetId)
        {
            return List<CitrixHost>("SELECT HostId, AssetId, PoolId FROM tblCitrixHost WHERE AssetId = @id", assetId).FirstOrDefault();
        }

        /// <summary>The guests of the host that is this asset.</summary>
        public List<CitrixGuest> GetGuestsByHostAssetId(int hostAssetId, bool orderByName)
        {
            // Joins through tblCitrixHost to go from the host's asset id to its HostId; guests of
            // a host with no asset row are not found.
            return List<CitrixGuest>("SELECT tblCitrixGuest.GuestId, tblCitrixGuest.AssetId, tblCitrixGuest.HostId FROM tblCitrixGuest INNER JOIN tblCitrixHost ON tblCitrixHost.HostId = tblCitrixGuest.HostId WHERE tblCitrixHost.AssetId = @id"
                + (orderByName ? " ORDER BY tblCitrixGuest.Name" : ""), hostAssetId);
        }

        public CitrixGuest GetGuestByAssetId(int assetId)
        {
            return List<CitrixGuest>("SELECT GuestId, AssetId, HostId FROM tblCitrixGuest WHERE AssetId = @id", assetId).FirstOrDefault();
        }

        public List<CitrixPhysicalInterface> GetPhysicalInterfacesByHostId(int hostId)
        {
            return List<CitrixPhysicalInterface>("SELECT PhysicalInterfaceId, HostId FROM tblCitrixPhysicalInterface WHERE HostId = @id", hostId);
        }

        public List<CitrixPhysicalInterface> GetPhysicalInterfacesByPoolId(int poolId)
        {
            // Joins to tblCitrixHost to filter by pool, since interface rows carry only HostId.
            return List<CitrixPhysicalInterface>("SELECT tblCitrixPhysicalInterface.PhysicalInterfaceId, tblCitrixPhysicalInterface.HostId FROM tblCitrixPhysicalInterface INNER JOIN tblCitrixHost ON tblCitrixHost.HostId = tblCitrixPhysicalInterface.HostId WHERE tblCitrixHost.PoolId = @id", poolId);
        }

        public List<CitrixVirtualInterface> GetVirtualInterfacesByGuestId(int guestId)
        {
            return List<CitrixVirtualInterface>("SELECT VirtualInterfaceId, GuestId FROM tblCitrixVirtualInterface WHERE GuestId = @id", guestId);
        }

        public List<CitrixVirtualInterface> GetVirtualInterfacesByPoolId(int poolId)
        {
            // Two joins, interface to guest to host, because the pool is known only at host level.
            return List<CitrixVirtualInterface>("SELECT tblCitrixVirtualInterface.VirtualInterfaceId, tblCitrixVirtualInterface.GuestId FROM tblCitrixVirtualInterface INNER JOIN tblCitrixGuest ON tblCitrixGuest.GuestId = tblCitrixVirtualInterface.GuestId INNER JOIN tblCitrixHost ON tblCitrixHost.HostId = tblCitrixGuest.HostId WHERE tblCitrixHost.PoolId = @id", poolId);
        }

        public List<CitrixVirtualBlockDevice> GetVirtualBlockDevicesByGuestId(int guestId)
        {
            return List<CitrixVirtualBlockDevice>("SELECT VirtualBlockDeviceId, GuestId FROM tblCitrixVirtualBlockDevice WHERE GuestId = @id", guestId);
        }

        public List<CitrixNetwork> GetNetworksByPoolId(int poolId, bool orderByName)
        {
            return List<CitrixNetwork>("SELECT NetworkId, PoolId FROM tblCitrixNetwork WHERE PoolId = @id" + (orderByName ? " ORDER BY Name" : ""), poolId);
        }

        public CitrixStorage GetStorageByStorageId(int storageId)
        {
            return List<CitrixStorage>("SELECT StorageId, PoolId FROM tblCitrixStorage WHERE StorageId = @id", storageId).FirstOrDefault();
        }

        public List<CitrixStorage> GetStoragesByPoolId(int poolId)
        {
            return List<CitrixStorage>("SELECT StorageId, PoolId FROM tblCitrixStorage WHERE PoolId = @id", poolId);
        }

        /// <summary>The storages that the host has a physical block device on.</summary>
        public List<CitrixStorage> GetStoragesByHostId(int hostId)
        {
            // DISTINCT is needed because each block device of the host on the same storage would
            // otherwise repeat that storage; for example, two devices on storage 7 give storage 7
            // once.
            return List<CitrixStorage>("SELECT DISTINCT tblCitrixStorage.StorageId, tblCitrixStorage.PoolId FROM tblCitrixStorage INNER JOIN tblCitrixPhysicalBlockDevice ON tblCitrixPhysicalBlockDevice.StorageId = tblCitrixStorage.StorageId WHERE tblCitrixPhysicalBlockDevice.HostId = @id", hostId);
        }

        public List<CitrixPhysicalBlockDevice> GetPhysicalBlockDevicesByStorageId(int storageId)
        {
            return List<CitrixPhysicalBlockDevice>("SELECT PhysicalBlockDeviceId, StorageId FROM tblCitrixPhysicalBlockDevice WHERE StorageId = @id", storageId);
        }

        public List<CitrixVirtualDiskImage> GetVirtualDiskImagesByStorageId(int storageId)
        {
            return List<CitrixVirtualDiskImage>("SELECT VirtualDiskImageId, StorageId FROM tblCitrixVirtualDiskImage WHERE StorageId = @id", storageId);
        }

        public List<CitrixAppliance> GetAppliancesByPoolId(int poolId)
        {
            return List<CitrixAppliance>("SELECT ApplianceId, PoolId FROM tblCitrixAppliance WHERE PoolId = @id", poolId);
        }

        public List<CitrixHostExtraInfoType> GetHostExtraInfoTypes()
        {
            // Called without the List helper because it has no parameter; sorted by Name.
            return Utils.DataTableToList<CitrixHostExtraInfoType>(DB.ExecuteDataset("SELECT InfoTypeId, Name, ExtraInfoTypeIcon16 FROM tsysCitrixHostExtraInfoTypes ORDER BY Name"));
        }

        public List<CitrixGuestExtraInfoType> GetGuestExtraInfoTypes()
        {
            return Utils.DataTableToList<CitrixGuestExtraInfoType>(DB.ExecuteDataset("SELECT InfoTypeId, Name, ExtraInfoTypeIcon16 FROM tsysCitrixGuestExtraInfoTypes ORDER BY Name"));
        }

        private static List<T> List<T>(string sql, int id) where T : class, new()
        {
            return Utils.DataTableToList<T>(DB.ExecuteDataset(sql, DB.NewDBParameter("@id", id)));
        }
    }
}
