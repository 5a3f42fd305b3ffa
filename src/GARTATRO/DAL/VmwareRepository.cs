/*
 * Reads and deletes VMware inventory rows keyed by host, guest, vCenter, datacenter and cluster
 * ids. Each delete or unlink method touches a single table, so removing a host or vCenter takes a
 * sequence of calls. The id lists must be read before the rows they come from are deleted:
 * datastore ids for a host before DeleteHostDatastores, and datacenter and cluster ids before
 * their datacenters or clusters go. Single ids are bound as @id. Id arrays fill a {0} placeholder
 * that expands to @id0, @id1 and so on. Reads map rows onto the vCenter model classes through
 * column aliases, or return a raw DataTable for networks.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using GARTATRO.Models.vCenter;

namespace GARTATRO.DAL
{
    /// <summary>
    /// The VMware data: vCenters (tblVmwareVcenters), their datacenters (tblVmwareDatacenters),
    /// host and datastore clusters (tblVmwareHostCluster, tblVmwareDatastoreCluster with its
    /// tblVmwareDatastoreClusterRule and tblVmwareDatastoreClusterVmOverride), hosts
    /// (tblVmwareInfo, tblVmwareNetwork, tblVmwareHostDatastore), datastores (tblVmwareDatastore,
    /// tblVmwareDisk), product info (tblVmwareProductInfo) and guests (tblVmwareGuest,
    /// tblVmwareGuestNetwork, tblVmwareSnapshot).
    /// </summary>
    public class VmwareRepository
    {
        /// <summary>0 when the asset is no VMware host.</summary>
        public int GetHostId(int assetId)
        {
            // ScalarId turns both "no row" and a null column into 0, so 0 means the asset has no
            // host record.
            return ScalarId("SELECT TOP 1 VmwareID FROM tblVmwareInfo WHERE AssetID = @id", assetId);
        }

        /// <summary>0 when the asset is no VMware guest.</summary>
        public int GetGuestId(int assetId)
        {
            return ScalarId("SELECT TOP 1 GuestID FROM tblVmwareGuest WHERE AssetID = @id", assetId);
        }

        /// <summary>0 when the asset is no vCenter.</summary>
        public int GetVcenterId(int assetId)
        {
            return ScalarId("SELECT TOP 1 VcenterID FROM tblVmwareVcenters WHERE AssetID = @id", assetId);
        }

        public void DeleteGuestNetworks(int guestId)
        {
            Execute("DELETE FROM tblVmwareGuestNetwork WHERE GuestID = @id", guestId);
        }

        public void DeleteGuestSnapShots(int guestId)
        {
            Execute("DELETE FROM tblVmwareSnapshot WHERE GuestID = @id", guestId);
        }

        public void DeleteHostNetworks(int hostId)
        {
            Execute("DELETE FROM tblVmwareNetwork WHERE VmwareID = @id", hostId);
        }

        public int[] GetDatastoreIdsForHost(int hostId)
        {
            // This must run before DeleteHostDatastores, which removes the very rows this reads.
            return Ids("SELECT DatastoreID FROM tblVmwareHostDatastore WHERE VmwareID = @id", hostId);
        }

        public void DeleteDisksForDatastores(int[] datastoreIds)
        {
            // Disks are matched by datastore id, using the ids read from GetDatastoreIdsForHost.
            Execute("DELETE FROM tblVmwareDisk WHERE DatastoreID IN ({0})", datastoreIds);
        }

        public void DeleteHostDatastores(int hostId)
        {
            Execute("DELETE FROM tblVmwareHostDatastore WHERE VmwareID = @id", hostId);
        }

        public void DeleteHostProductInfo(int hostId)
        {
            Execute("DELETE FROM tblVmwareProductInfo WHERE VmwareID = @id", hostId);
        }

        public void DeleteHostRecord(int hostId)
        {
            Execute("DELETE FROM tblVmwareInfo WHERE VmwareID = @id", hostId);
        }

        public int[] GetDatacenterIdsForVcenter(int vcenterId)
        {
            // These ids drive the cluster lookups and the unlinks below, so they must be read
            // before DeleteDatacentersForVcenter.
            return Ids("SELECT DatacenterID FROM tblVmwareDatacenters WHERE VcenterID = @id", vcenterId);
        }

        public int[] GetDatastoreClusterIdsForDatacenters(int[] datacenterIds)
        {
            // This must run before DeleteDatastoreClustersForDatacenters. After that delete the
            // cluster ids can no longer be found, and the nulling, rule and override methods would
            // have nothing to match.
            return Ids("SELECT DatastoreClusterID FROM tblVmwareDatastoreCluster WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public void SetDatastoreClusterIdToNullForDatastores(int[] datastoreClusterIds)
        {
            // Datastores stay in place; only their reference to the clusters being removed is
            // cleared.
            Execute("UPDATE tblVmwareDatastore SET DatastoreClusterID = NULL WHERE DatastoreClusterID IN ({0})", datastoreClusterIds);
        }

        public void SetDatastoreClusterIdToNullForHosts(int[] datastoreClusterIds)
        {
            Execute("UPDATE tblVmwareInfo SET DatastoreClusterID = NULL WHERE DatastoreClusterID IN ({0})", datastoreClusterIds);
        }

        public void DeleteDastoreClusterConfigRulesForDatastoreClusters(int[] datastoreClusterIds)
        {
            // Rules are matched by cluster id, while the clusters themselves are later deleted by
            // datacenter id.
            Execute("DELETE FROM tblVmwareDatastoreClusterRule WHERE DatastoreClusterID IN ({0})", datastoreClusterIds);
        }

        public void DeleteDatastoreClusterVirtualMachineOverridesForDatastoreClusters(int[] datastoreClusterIds)
        {
            Execute("DELETE FROM tblVmwareDatastoreClusterVmOverride WHERE DatastoreClusterID IN ({0})", datastoreClusterIds);
        }

        public void DeleteDatastoreClustersForDatacenters(int[] datacenterIds)
        {
            // Clusters are deleted by datacenter rather than by the cluster ids used above.
            Execute("DELETE FROM tblVmwareDatastoreCluster WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public int[] GetHostClusterIdsForDatacenters(int[] datacenterIds)
        {
            // This must be read before DeleteHostClustersForDatacenters, so that
            // SetHostClusterIdToNullForHosts still has ids to match.
            return Ids("SELECT HostClusterID FROM tblVmwareHostCluster WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public void SetHostClusterIdToNullForHosts(int[] hostClusterIds)
        {
            Execute("UPDATE tblVmwareInfo SET HostClusterID = NULL WHERE HostClusterID IN ({0})", hostClusterIds);
        }

        public void DeleteHostClustersForDatacenters(int[] datacenterIds)
        {
            Execute("DELETE FROM tblVmwareHostCluster WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public void UnlinkDatastoresFromDatacenters(int[] datacenterIds)
        {
            // Datastores and hosts are not deleted with the datacenter. Their DatacenterID is set
            // to null instead.
            Execute("UPDATE tblVmwareDatastore SET DatacenterID = NULL WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public void UnlinkDHostsFromDatacenters(int[] datacenterIds)
        {
            Execute("UPDATE tblVmwareInfo SET DatacenterID = NULL WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public void DeleteDatacentersForVcenter(int vcenterId)
        {
            // The datacenter ids used by the cluster and unlink methods come from this table, so
            // they must be read before this delete.
            Execute("DELETE FROM tblVmwareDatacenters WHERE VcenterID = @id", vcenterId);
        }

        public void DeleteVcenterProductInfo(int vcenterId)
        {
            Execute("DELETE FROM tblVmwareProductInfo WHERE VcenterID = @id", vcenterId);
        }

        public void DeleteVcenter(int vcenterId)
        {
            Execute("DELETE FROM tblVmwareVcenters WHERE VcenterID = @id", vcenterId);
        }

        /// <summary>
        /// HostClusterID is aliased to EsxiClusterId. The aliases are the names that List&lt;T&gt;
        /// maps onto Esxi.
        /// </summary>
        private const string HostColumns = "tblVmwareInfo.VmwareID AS VmwareId, tblVmwareInfo.AssetID AS AssetId, tblVmwareInfo.HostClusterID AS EsxiClusterId, tblVmwareInfo.DatacenterID AS DatacenterId";
        private const string DatastoreColumns = "tblVmwareDatastore.DatastoreID AS DatastoreId, tblVmwareDatastore.DatacenterID AS DatacenterId";

        public Esxi GetHostByAssetId(int assetId)
        {
            // Returns null when the asset has no host row, and the first row when there are
            // several.
            return List<Esxi>("SELECT " + HostColumns + " FROM tblVmwareInfo WHERE AssetID = @id", assetId).FirstOrDefault();
        }

        public List<VirtualMachine> GetGuestsByHostId(int hostId, bool orderByName)
        {
            // With orderByName the rows are sorted by the guest's Name column, even though Name is
            // not selected.
            return List<VirtualMachine>("SELECT GuestID AS GuestId, AssetID AS AssetId, HostID AS HostId FROM tblVmwareGuest WHERE HostID = @id" + (orderByName ? " ORDER BY Name" : ""), hostId);
        }

        public List<Datastore> GetDatastoresByHostId(int hostId, bool orderByName)
        {
            // Datastores are reached through the host–datastore link table, so a datastore linked
            // to several hosts is returned for each of them.
            return List<Datastore>("SELECT " + DatastoreColumns + " FROM tblVmwareDatastore INNER JOIN tblVmwareHostDatastore ON tblVmwareHostDatastore.DatastoreID = tblVmwareDatastore.DatastoreID WHERE tblVmwareHostDatastore.VmwareID = @id"
                + (orderByName ? " ORDER BY tblVmwareDatastore.Name" : ""), hostId);
        }

        public DataTable GetNetworksByHostId(int hostId)
        {
            // Returns every column of the host's network rows, unmapped.
            return DB.ExecuteDataset("SELECT * FROM tblVmwareNetwork WHERE VmwareID = @id", DB.NewDBParameter("@id", hostId));
        }

        public EsxiCluster GetHostCluster(int clusterId)
        {
            return List<EsxiCluster>("SELECT HostClusterID AS EsxiClusterId, DatacenterID AS DatacenterId FROM tblVmwareHostCluster WHERE HostClusterID = @id", clusterId).FirstOrDefault();
        }

        public DataCenter GetDatacenter(int datacenterId)
        {
            return List<DataCenter>("SELECT DatacenterID AS DatacenterId, VcenterID AS VcenterId FROM tblVmwareDatacenters WHERE DatacenterID = @id", datacenterId).FirstOrDefault();
        }

        /// <summary>The product information of the vCenter that is this asset.</summary>
        public VmwareProductInfo GetVcenterProductInfoByAssetId(int assetId)
        {
            // Only VcenterID is selected, so the other properties keep their defaults. Returns
            // null when the vCenter asset has no product info.
            return List<VmwareProductInfo>("SELECT tblVmwareProductInfo.VcenterID AS VCenterID FROM tblVmwareProductInfo INNER JOIN tblVmwareVcenters ON tblVmwareVcenters.VcenterID = tblVmwareProductInfo.VcenterID WHERE tblVmwareVcenters.AssetID = @id", assetId).FirstOrDefault();
        }

        public List<DataCenter> GetDatacentersByVcenterId(int vcenterId, bool orderByName)
        {
            return List<DataCenter>("SELECT DatacenterID AS DatacenterId, VcenterID AS VcenterId FROM tblVmwareDatacenters WHERE VcenterID = @id" + (orderByName ? " ORDER BY Name" : ""), vcenterId);
        }

        public List<EsxiCluster> GetHostClustersByVcenterId(int vcenterId)
        {
            // The inner join in InVcenter leaves out clusters whose DatacenterID is null or does
            // not belong to this vCenter.
            return List<EsxiCluster>("SELECT tblVmwareHostCluster.HostClusterID AS EsxiClusterId, tblVmwareHostCluster.DatacenterID AS DatacenterId FROM tblVmwareHostCluster " + InVcenter("tblVmwareHostCluster"), vcenterId);
        }

        public List<DatastoreCluster> GetDatastoreClustersByVcenterId(int vcenterId)
        {
            return List<DatastoreCluster>("SELECT tblVmwareDatastoreCluster.DatastoreClusterID AS DatastoreClusterId, tblVmwareDatastoreCluster.DatacenterID AS DatacenterId FROM tblVmwareDatastoreCluster " + InVcenter("tblVmwareDatastoreCluster"), vcenterId);
        }

        public List<Esxi> GetHostsByVcenterId(int vcenterId)
        {
            // Hosts and datastores that were unlinked from their datacenter (DatacenterID null)
            // are not returned here.
            return List<Esxi>("SELECT " + HostColumns + " FROM tblVmwareInfo " + InVcenter("tblVmwareInfo"), vcenterId);
        }

        public List<Datastore> GetDatastoresByVcenterId(int vcenterId)
        {
            return List<Datastore>("SELECT " + DatastoreColumns + " FROM tblVmwareDatastore " + InVcenter("tblVmwareDatastore"), vcenterId);
        }

        public DataTable GetNetworksByVcenterId(int vcenterId)
        {
            // Networks are reached through their host, so only networks of hosts that sit in one
            // of this vCenter's datacenters are returned.
            return DB.ExecuteDataset("SELECT tblVmwareNetwork.* FROM tblVmwareNetwork INNER JOIN tblVmwareInfo ON tblVmwareInfo.VmwareID = tblVmwareNetwork.VmwareID " + InVcenter("tblVmwareInfo"),
                DB.NewDBParameter("@id", vcenterId));
        }

        public VirtualMachine GetGuestByAssetId(int assetId)
        {
            return List<VirtualMachine>("SELECT GuestID AS GuestId, AssetID AS AssetId, HostID AS HostId FROM tblVmwareGuest WHERE AssetID = @id", assetId).FirstOrDefault();
        }

        public List<VmwareGuestNetwork> GetGuestNetworks(int guestId)
        {
            return List<VmwareGuestNetwork>("SELECT GuestID AS GuestId FROM tblVmwareGuestNetwork WHERE GuestID = @id", guestId);
        }

        public List<Snapshot> GetGuestSnapshots(int guestId)
        {
            return List<Snapshot>("SELECT GuestID AS GuestId FROM tblVmwareSnapshot WHERE GuestID = @id", guestId);
        }

        /// <summary>The join and condition that keep the rows of a table whose DatacenterID is a datacenter of the vCenter @id.</summary>
        private static string InVcenter(string table)
        {
            // The caller must bind @id to the vCenter id. Every caller here does so through
            // List<T> or NewDBParameter("@id").
            return "INNER JOIN tblVmwareDatacenters ON tblVmwareDatacenters.DatacenterID = " + table + ".DatacenterID WHERE tblVmwareDatacenters.VcenterID = @id";
        }

        private static List<T> List<T>(string sql, int id) where T : class, new()
        {
            // The query must use @id, because that is the only parameter bound.
            return Utils.DataTableToList<T>(DB.ExecuteDataset(sql, DB.NewDBParameter("@id", id)));
        }

        private static int ScalarId(string sql, int id)
        {
            object value = DB.ExecuteScalar(sql, DB.NewDBParameter("@id", id));
            // ExecuteScalar gives null when there is no row and DBNull when the column is null.
            // Both become 0, and any other numeric type is converted to int.
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        private static void Execute(string sql, int id)
        {
            // Used for the statements keyed on a single @id.
            DB.ExecuteNonQuery(sql, DB.NewDBParameter("@id", id));
        }

        private static int[] Ids(string sql, int id)
        {
            return ToIds(DB.ExecuteDataset(sql, DB.NewDBParameter("@id", id)));
        }

        /// <summary>{0} in sql becomes one parameter per id.</summary>
        private static void Execute(string sql, int[] ids)
        {
            // With ids {4, 9}, "IN ({0})" becomes "IN (@id0, @id1)", with @id0 = 4 and @id1 = 9.
            // ids must not be empty: with none, the list reads "IN ()", which SQL Server rejects.
            DB.ExecuteNonQuery(string.Format(sql, Names(ids)), Parameters(ids));
        }

        private static int[] Ids(string sql, int[] ids)
        {
            // Same {0} expansion as the array Execute, and likewise ids must hold at least one
            // value.
            return ToIds(DB.ExecuteDataset(string.Format(sql, Names(ids)), Parameters(ids)));
        }

        private static string Names(int[] ids)
        {
            // Names and Parameters both number by array index, so each placeholder lines up with
            // its bound value.
            return string.Join(", ", ids.Select((id, i) => "@id" + i));
        }

        private static IDbDataParameter[] Parameters(int[] ids)
        {
            return ids.Select((id, i) => (IDbDataParameter)DB.NewDBParameter("@id" + i, id)).ToArray();
        }

        private static int[] ToIds(DataTable table)
        {
            // Only the first column of each row is read, and rows where it is null are skipped.
            return table.AsEnumerable().Where(row => row[0] != DBNull.Value).Select(row => Convert.ToInt32(row[0])).ToArray();
        }
    }
}
