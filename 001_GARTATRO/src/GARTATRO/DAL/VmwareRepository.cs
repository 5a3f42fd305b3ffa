using System;
using System.Data;
using System.Linq;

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
            return Ids("SELECT DatastoreID FROM tblVmwareHostDatastore WHERE VmwareID = @id", hostId);
        }

        public void DeleteDisksForDatastores(int[] datastoreIds)
        {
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
            return Ids("SELECT DatacenterID FROM tblVmwareDatacenters WHERE VcenterID = @id", vcenterId);
        }

        public int[] GetDatastoreClusterIdsForDatacenters(int[] datacenterIds)
        {
            return Ids("SELECT DatastoreClusterID FROM tblVmwareDatastoreCluster WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public void SetDatastoreClusterIdToNullForDatastores(int[] datastoreClusterIds)
        {
            Execute("UPDATE tblVmwareDatastore SET DatastoreClusterID = NULL WHERE DatastoreClusterID IN ({0})", datastoreClusterIds);
        }

        public void SetDatastoreClusterIdToNullForHosts(int[] datastoreClusterIds)
        {
            Execute("UPDATE tblVmwareInfo SET DatastoreClusterID = NULL WHERE DatastoreClusterID IN ({0})", datastoreClusterIds);
        }

        public void DeleteDastoreClusterConfigRulesForDatastoreClusters(int[] datastoreClusterIds)
        {
            Execute("DELETE FROM tblVmwareDatastoreClusterRule WHERE DatastoreClusterID IN ({0})", datastoreClusterIds);
        }

        public void DeleteDatastoreClusterVirtualMachineOverridesForDatastoreClusters(int[] datastoreClusterIds)
        {
            Execute("DELETE FROM tblVmwareDatastoreClusterVmOverride WHERE DatastoreClusterID IN ({0})", datastoreClusterIds);
        }

        public void DeleteDatastoreClustersForDatacenters(int[] datacenterIds)
        {
            Execute("DELETE FROM tblVmwareDatastoreCluster WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public int[] GetHostClusterIdsForDatacenters(int[] datacenterIds)
        {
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
            Execute("UPDATE tblVmwareDatastore SET DatacenterID = NULL WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public void UnlinkDHostsFromDatacenters(int[] datacenterIds)
        {
            Execute("UPDATE tblVmwareInfo SET DatacenterID = NULL WHERE DatacenterID IN ({0})", datacenterIds);
        }

        public void DeleteDatacentersForVcenter(int vcenterId)
        {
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

        private static int ScalarId(string sql, int id)
        {
            object value = DB.ExecuteScalar(sql, DB.NewDBParameter("@id", id));
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        private static void Execute(string sql, int id)
        {
            DB.ExecuteNonQuery(sql, DB.NewDBParameter("@id", id));
        }

        private static int[] Ids(string sql, int id)
        {
            return ToIds(DB.ExecuteDataset(sql, DB.NewDBParameter("@id", id)));
        }

        /// <summary>{0} in sql becomes one parameter per id.</summary>
        private static void Execute(string sql, int[] ids)
        {
            DB.ExecuteNonQuery(string.Format(sql, Names(ids)), Parameters(ids));
        }

        private static int[] Ids(string sql, int[] ids)
        {
            return ToIds(DB.ExecuteDataset(string.Format(sql, Names(ids)), Parameters(ids)));
        }

        private static string Names(int[] ids)
        {
            return string.Join(", ", ids.Select((id, i) => "@id" + i));
        }

        private static IDbDataParameter[] Parameters(int[] ids)
        {
            return ids.Select((id, i) => (IDbDataParameter)DB.NewDBParameter("@id" + i, id)).ToArray();
        }

        private static int[] ToIds(DataTable table)
        {
            return table.AsEnumerable().Where(row => row[0] != DBNull.Value).Select(row => Convert.ToInt32(row[0])).ToArray();
        }
    }
}
