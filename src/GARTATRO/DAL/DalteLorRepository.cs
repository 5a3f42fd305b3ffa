/*
 * Reads and changes the tables behind DalteLor agents. A group has a name, a status, an optional
 * schedule and an ordered list of scanning servers; an agent row belongs to one group and may
 * point to an asset. State changes are soft: deleted groups and agents keep their rows, marked by
 * a status that the listing queries filter out. Methods that change a group or agent do not touch
 * LastChanged themselves, so callers pair them with SetGroupChanged or SetAssetChanged. The relay
 * settings live in tblDalteLorRelayConfig, which every relay setter updates without a WHERE
 * clause.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.DAL
{
    /// <summary>
    /// The DalteLor agents' data: groups (tblDalteLorGroup), their scanning servers
    /// (tblDalteLorGroupUrl), the agents' assets (tblDalteLorAsset) and the relay's settings
    /// (tblDalteLorRelayConfig). A changed group or asset gets a new LastChanged, which tells the
    /// scanning service to hand its configuration on again.
    /// </summary>
    public class DalteLorRepository
    {
        /// <summary>
        /// Page size for GetAssetsByGroupId; GetTotalDalteLorAssetsByGroupId divided by this,
        /// rounded up, gives the page count, e.g. 250 agents make 3 pages.
        /// </summary>
        private const int AssetsPerPage = 100;

        public void EnableRelay(bool enabled)
        {
            // No WHERE clause, so every row of the relay table is updated.
            DB.ExecuteNonQuery("UPDATE tblDalteLorRelayConfig SET Enabled = @enabled", DB.NewDBParameter("@enabled", enabled));
        }

        public void ChangeRelayCommunicationServer(string server)
        {
            DB.ExecuteNonQuery("UPDATE tblDalteLorRelayConfig SET Servername = @servername", DB.NewDBParameter("@servername", server));
        }

        public void SetGroupStatus(Guid groupId, DalteLorGroupState state)
        {
            DB.ExecuteNonQuery("UPDATE tblDalteLorGroup SET Status = @status WHERE DalteLorGroupID = @id",
                DB.NewDBParameter("@status", (int)state), DB.NewDBParameter("@id", groupId));
        }

        public void SetGroupChanged(Guid groupId)
        {
            // GETDATE() stamps the database server's time.
            DB.ExecuteNonQuery("UPDATE tblDalteLorGroup SET LastChanged = GETDATE() WHERE DalteLorGroupID = @id", DB.NewDBParameter("@id", groupId));
        }

        public void SetAssetChanged(Guid assetId)
        {
            DB.ExecuteNonQuery("UPDATE tblDalteLorAsset SET LastChanged = GETDATE() WHERE DalteLorAssetID = @id", DB.NewDBParameter("@id", assetId));
        }

        public void ChangeGroupSchedule(Guid groupId, int? scheduleId)
        {
            // A null schedule is stored as NULL.
            DB.ExecuteNonQuery("UPDATE tblDalteLorGroup SET ScheduleID = @scheduleId WHERE DalteLorGroupID = @id",
                DB.NewDBParameter("@scheduleId", (object)scheduleId ?? DBNull.Value), DB.NewDBParameter("@id", groupId));
        }

        public void MoveAssetToGroup(Guid assetId, Guid groupId)
        {
            // Only the group link changes; LastChanged is left as it was.
            DB.ExecuteNonQuery("UPDATE tblDalteLorAsset SET DalteLorGroupID = @groupId WHERE DalteLorAssetID = @id",
                DB.NewDBParameter("@groupId", groupId), DB.NewDBParameter("@id", assetId));
        }

        public void EnableAsset(Guid assetId, bool enabled)
        {
            // Maps true to Enabled and false to Disabled; the same as calling DisableDalteLorAsset
            // when false.
            ChangeDalteLorAssetState(assetId, enabled ? DalteLorAssetState.Enabled : DalteLorAssetState.Disabled);
        }

        public void ChangeDalteLorAssetState(Guid assetId, DalteLorAssetState state)
        {
            DB.ExecuteNonQuery("UPDATE tblDalteLorAsset SET Status = @status WHERE DalteLorAssetID = @id",
                DB.NewDBParameter("@status", (int)state), DB.NewDBParameter("@id", assetId));
        }

        public void DisableDalteLorAsset(Guid assetId)
        {
            ChangeDalteLorAssetState(assetId, DalteLorAssetState.Disabled);
        }

        public void RemoveAssetReference(Guid assetId)
        {
            // Drops the link to the asset but keeps the agent row, so the agent still lists in its
            // group with no asset name.
            DB.ExecuteNonQuery("UPDATE tblDalteLorAsset SET AssetID = NULL WHERE DalteLorAssetID = @id", DB.NewDBParameter("@id", assetId));
        }

        /// <summary>Guid.Empty when no agent is linked to the asset.</summary>
        public Guid GetDalteLorId(int assetId)
        {
            object id = DB.ExecuteScalar("SELECT TOP 1 DalteLorAssetID FROM tblDalteLorAsset WHERE AssetID = @assetId", DB.NewDBParameter("@assetId", assetId));
            // The id is parsed from its text form; no row, or a NULL, gives Guid.Empty.
            return id == null || id == DBNull.Value ? Guid.Empty : Guid.Parse(id.ToString());
        }

        /// <summary>The groups that are not deleted, by name.</summary>
        public List<DalteLorGroup> GetDalteLorGroups()
        {
            // Deleted groups are compared by the enum's int value and left out.
            return Utils.DataTableToList<DalteLorGroup>(DB.ExecuteDataset(
                "SELECT * FROM tblDalteLorGroup WHERE Status <> @deleted ORDER BY Name", DB.NewDBParameter("@deleted", (int)DalteLorGroupState.Deleted)));
        }

        public DataTable GetDalteLorGroup(Guid groupId)
        {
            // Returns the raw row for any status, deleted groups included.
            return DB.ExecuteDataset("SELECT * FROM tblDalteLorGroup WHERE DalteLorGroupID = @id", DB.NewDBParameter("@id", groupId));
        }

        /// <summary>Stores a new enabled group under a new id (the group's own when it has one) and returns the id.</summary>
        public Guid AddDalteLorGroup(DalteLorGroup group)
        {
            // An empty id on the group means a new Guid is made; a set id is kept.
            Guid id = group.DalteLorGroupID == Guid.Empty ? Guid.NewGuid() : group.DalteLorGroupID;
            // Status is always stored as Enabled, whatever the group object holds, and Created and
            // LastChanged share one GETDATE() time.
            DB.ExecuteNonQuery("INSERT INTO tblDalteLorGroup (DalteLorGroupID, Name, Status, ScheduleID, Created, LastChanged) VALUES (@id, @name, @status, @scheduleId, GETDATE(), GETDATE())",
                DB.NewDBParameter("@id", id), DB.NewDBParameter("@name", group.Name), DB.NewDBParameter("@status", (int)DalteLorGroupState.Enabled),
                DB.NewDBParameter("@scheduleId", (object)group.ScheduleID ?? DBNull.Value));
            return id;
        }

        public List<DalteLorGroupUrl> GetGroupUrls(Guid groupId)
        {
            return Utils.DataTableToList<DalteLorGroupUrl>(DB.ExecuteDataset(
                "SELECT DalteLorGroupID, Sortorder, ServerName FROM tblDalteLorGroupUrl WHERE DalteLorGroupID = @id ORDER BY Sortorder", DB.NewDBParameter("@id", groupId)));
        }

        public void AddDalteLorGroupUrl(DalteLorGroupUrl url)
        {
            // Sortorder is stored as given; no other row of the group is renumbered.
            DB.ExecuteNonQuery("INSERT INTO tblDalteLorGroupUrl (DalteLorGroupID, Sortorder, ServerName) VALUES (@id, @sortorder, @serverName)",
                DB.NewDBParameter("@id", url.DalteLorGroupID), DB.NewDBParameter("@sortorder", url.Sortorder), DB.NewDBParameter("@serverName", url.ServerName));
        }

        public void DeleteGroupUrl(string serverName, Guid groupId)
        {
            // A server is identified by group and name together.
            DB.ExecuteNonQuery("DELETE FROM tblDalteLorGroupUrl WHERE DalteLorGroupID = @id AND ServerName = @serverName",
                DB.NewDBParameter("@id", groupId), DB.NewDBParameter("@serverName", serverName));
        }

        public void ChangeGroupUrlOrder(Guid groupId, string serverName, int order)
        {
            // Only this server's Sortorder changes; the others keep theirs.
            DB.ExecuteNonQuery("UPDATE tblDalteLorGroupUrl SET Sortorder = @sortorder WHERE DalteLorGroupID = @id AND ServerName = @serverName",
                DB.NewDBParameter("@sortorder", order), DB.NewDBParameter("@id", groupId), DB.NewDBParameter("@serverName", serverName));
        }

        public void UpdateGroupName(Guid groupId, string name)
        {
            DB.ExecuteNonQuery("UPDATE tblDalteLorGroup SET Name = @name WHERE DalteLorGroupID = @id", DB.NewDBParameter("@name", name), DB.NewDBParameter("@id", groupId));
        }

        public void TransferAssetGroup(Guid fromGroupId, Guid toGroupId)
        {
            // Moves every agent of the old group, deleted ones included, since no status is
            // filtered.
            DB.ExecuteNonQuery("UPDATE tblDalteLorAsset SET DalteLorGroupID = @to WHERE DalteLorGroupID = @from",
                DB.NewDBParameter("@to", toGroupId), DB.NewDBParameter("@from", fromGroupId));
        }

        public DataTable GetDalteLorGroupAssets(Guid groupId)
        {
            // Every agent of the group, whatever its status, unlike GetAssetsByGroupId.
            return DB.ExecuteDataset("SELECT * FROM tblDalteLorAsset WHERE DalteLorGroupID = @id", DB.NewDBParameter("@id", groupId));
        }

        /// <summary>
        /// One page (100 rows) of the group's agents that are not deleted with their assets' names,
        /// ordered by the sort-th column (ASC unless order is DESC).
        /// </summary>
        public DataTable GetAssetsByGroupId(Guid groupId, int sort, string order, int page)
        {
            // Order text is trimmed and compared without case; null, empty or anything but DESC
            // gives ASC.
            string direction = string.Equals((order ?? "").Trim(), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            // The left join keeps agents with no asset, whose AssetName is NULL. sort is an int
            // placed as a column position and raised to at least 1, where 1 is DalteLorAssetID, 2
            // AssetName, 3 Status and 4 AssetID. The two numbers after the SQL are the skipped
            // rows and the page size: page 0 or 1 skips 0, page 3 skips 200.
            return DB.ExecuteDataset(@"SELECT tblDalteLorAsset.DalteLorAssetID, tblAssets.AssetName, tblDalteLorAsset.Status, tblDalteLorAsset.AssetID
                                        FROM tblDalteLorAsset LEFT OUTER JOIN tblAssets ON tblAssets.AssetID = tblDalteLorAsset.AssetID
                                        WHERE tblDalteLorAsset.DalteLorGroupID = @id AND tblDalteLorAsset.Status <> @deleted
                                        ORDER BY " + Math.Max(1, sort) + " " + direction,
                (Math.Max(1, page) - 1) * AssetsPerPage, AssetsPerPage,
                DB.NewDBParameter("@id", groupId), DB.NewDBParameter("@deleted", (int)DalteLorAssetState.Deleted));
        }

        public int GetTotalDalteLorAssetsByGroupId(Guid groupId)
        {
            // Uses the same group and status filter as GetAssetsByGroupId, so it counts exactly
            // the rows that paging walks through.
            return Convert.ToInt32(DB.ExecuteScalar("SELECT COUNT(*) FROM tblDalteLorAsset WHERE DalteLorGroupID = @id AND Status <> @deleted",
                DB.NewDBParameter("@id", groupId), DB.NewDBParameter("@deleted", (int)DalteLorAssetState.Deleted)));
        }

        public DataTable GetSchedules()
        {
            return DB.ExecuteDataset("SELECT * FROM tsysSchedule");
        }

        /// <summary>Every scanning server.</summary>
        public List<ScanServer> GetDalteLorUrls()
        {
            // Every scanning server from tsysASServers, whether or not a group lists it.
            return Utils.DataTableToList<ScanServer>(DB.ExecuteDataset("SELECT Servername FROM tsysASServers ORDER BY Servername"));
        }

        /// <summary>The scanning servers that the group does not list yet.</summary>
        public List<ScanServer> GetAllUrlsNotInGroup(Guid groupId)
        {
            // A server already in the group's URL list is left out; the list is sorted by name.
            return Utils.DataTableToList<ScanServer>(DB.ExecuteDataset(
                "SELECT Servername FROM tsysASServers WHERE Servername NOT IN (SELECT ServerName FROM tblDalteLorGroupUrl WHERE DalteLorGroupID = @id) ORDER BY Servername",
                DB.NewDBParameter("@id", groupId)));
        }

        /// <summary>The relay's settings; all off when the table holds no row.</summary>
        public DalteLorRelayConfig GetDalteLorRelayConfig()
        {
            DataTable table = DB.ExecuteDataset("SELECT TOP 1 * FROM tblDalteLorRelayConfig");
            // The first row is read when present; otherwise a new DalteLorRelayConfig is returned.
            return table.Rows.Count > 0 ? Utils.DataRowToObject<DalteLorRelayConfig>(table.Rows[0]) : new DalteLorRelayConfig();
        }

        public void SetRelayErrorMessage(string message)
        {
            // A null message is stored as NULL, clearing the error.
            SetRelayConfig("RelayErrorMessage", (object)message ?? DBNull.Value);
        }

        public void SetOverrideAvailable(bool isOverrideAvailable)
        {
            SetRelayConfig("OverrideAvailable", isOverrideAvailable);
        }

        public void EnableRelayVerification(bool enabled)
        {
            SetRelayConfig("RequestValidation", enabled);
        }

        public void SetRequestOverride(bool requestingOverride)
        {
            SetRelayConfig("RequestOverride", requestingOverride);
        }

        public void SetRequestDisable(bool requestDisable)
        {
            SetRelayConfig("RequestDisable", requestDisable);
        }

        /// <summary>column is one of this class's fixed names, never request text.</summary>
        private static void SetRelayConfig(string column, object value)
        {
            // The value goes in as a parameter; no WHERE clause, so every row of the relay table
            // is set.
            DB.ExecuteNonQuery("UPDATE tblDalteLorRelayConfig SET " + column + " = @value", DB.NewDBParameter("@value", value));
        }
    }
}
