/*
 * Sits between callers and DalteLorRepository to manage groups, their server URL lists, assets and
 * relay settings, mostly passing each call straight through to the repository. Writes to a group
 * or asset are usually followed by SetGroupChanged or SetAssetChanged on the same id, so the
 * repository records which items were altered after the main update. Relay setting writes instead
 * raise a DalteLorConfiguration update through UpdateController once the value is stored. GetGroup
 * and GetDalteLorGroupAssets turn raw DataTable results into model objects with Utils helpers,
 * while several other reads return the repository's table or list unchanged.
 */
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Models;
using GARTATRO.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Security.Cryptography;

namespace GARTATRO.Controllers
{
    public class DalteLorController
    {
        /// <summary>
        /// Every method works through this one repository; a constructor sets it once and nothing
        /// replaces it.
        /// </summary>
        private readonly DalteLorRepository _dalteLorRepository;

        /// <summary>
        /// Takes the repository from the caller, so a shared or substitute instance can be used.
        /// </summary>
        public DalteLorController(DalteLorRepository dalteLorRepository)
        {
            _dalteLorRepository = dalteLorRepository;
        }

        /// <summary>
        /// Builds its own DalteLorRepository for callers that have none to pass in.
        /// </summary>
        public DalteLorController()
        {
            _dalteLorRepository = new DalteLorRepository();
        }

        internal void EnableRelay(bool enabled)
        {
            _dalteLorRepository.EnableRelay(enabled);
        }

        internal void ChangeRelayCommunicationServer(string server)
        {
            _dalteLorRepository.ChangeRelayCommunicationServer(server);
        }

        /// <summary>
        /// Stores the new state first and then flags the group as changed, both with the same
        /// groupId.
        /// </summary>
        internal void EnableGroup(Guid groupId, DalteLorGroupState state)
        {
            _dalteLorRepository.SetGroupStatus(groupId, state);
            _dalteLorRepository.SetGroupChanged(groupId);
        }

        /// <summary>
        /// A null scheduleId is passed to the repository as it is; the group is flagged as changed
        /// after the schedule update.
        /// </summary>
        internal void ChangeGroupSchedule(Guid groupId, int? scheduleId)
        {
            _dalteLorRepository.ChangeGroupSchedule(groupId, scheduleId);
            _dalteLorRepository.SetGroupChanged(groupId);
        }

        /// <summary>
        /// DeleteDalteLorAsset already marks the asset, so each asset is marked more than once.
        /// </summary>
        internal void DeleteAssets(List<Guid> assetIds)
        {
            // Each id goes through DeleteDalteLorAsset, which sets the Deleted state; an empty
            // list does nothing.
            foreach (var assetId in assetIds)
            {
                DeleteDalteLorAsset(assetId);
                _dalteLorRepository.SetAssetChanged(assetId);
            }
        }

        /// <summary>
        /// Delegates to MoveAssetToGroup for each id, in list order, so each asset gets its own
        /// changed flag.
        /// </summary>
        internal void MoveAssetsToGroup(List<Guid> assetIds, Guid groupId)
        {
            foreach (var assetId in assetIds)
            {
                MoveAssetToGroup(assetId, groupId);
            }
        }

        internal void MoveAssetToGroup(Guid assetId, Guid groupId)
        {
            // The move is made before the changed flag is set.
            _dalteLorRepository.MoveAssetToGroup(assetId, groupId);
            _dalteLorRepository.SetAssetChanged(assetId);
        }

        /// <summary>
        /// The same enabled value is applied to every id, each followed by its own changed flag.
        /// </summary>
        internal void EnableAssets(List<Guid> assetIds, bool enabled)
        {
            foreach (var assetId in assetIds)
            {
                _dalteLorRepository.EnableAsset(assetId, enabled);
                _dalteLorRepository.SetAssetChanged(assetId);
            }
        }

        public List<DalteLorGroup> GetDalteLorGroups()
        {
            return _dalteLorRepository.GetDalteLorGroups();
        }

        internal List<DalteLorGroupUrl> GetGroupUrls(Guid id)
        {
            return _dalteLorRepository.GetGroupUrls(id);
        }

        internal void DeleteGroup(Guid id)
        {
            _dalteLorRepository.SetGroupStatus(id, DalteLorGroupState.Deleted);
        }

        /// <summary>
        /// Returns null when the repository table has no rows; otherwise only the first row is
        /// mapped, and its Urls list is loaded by a second query keyed on the mapped
        /// DalteLorGroupID.
        /// </summary>
        internal DalteLorGroup GetGroup(Guid id)
        {
            DalteLorGroup group = null;
            var table = _dalteLorRepository.GetDalteLorGroup(id);
            if (table.Rows.Count > 0)
            {
                group = Utils.DataRowToObject<DalteLorGroup>(table.Rows[0]);
                group.Urls = GetGroupUrls(group.DalteLorGroupID);
            }

            return group;
        }

        internal Guid AddGroup(DalteLorGroup group)
        {
            return _dalteLorRepository.AddDalteLorGroup(group);
        }

        internal void AddGroupUrls(Guid dalteLorGroupId, List<string> serverNames)
        {
            var current = GetGroupUrls(dalteLorGroupId);
            // When URLs exist, numbering continues after the highest Sortorder through the prefix
            // increment: with a current maximum of 3, two new names get 4 and 5.
            var nextIndex = current.Count > 0 ? current.Max(x => x.Sortorder) : 1;
            foreach (var name in serverNames)
            {
                var entry = new DalteLorGroupUrl()
                {
                    DalteLorGroupID = dalteLorGroupId,
                    Sortorder = ++nextIndex,
                    ServerName = name
                };
                // One insert per name, in the order the list gives them.
                _dalteLorRepository.AddDalteLorGroupUrl(entry);
            }
            // The group is flagged once, after all inserts, even when serverNames is empty.
            _dalteLorRepository.SetGroupChanged(dalteLorGroupId);
        }

        internal void TransferAssetGroup(Guid fromGroupId, Guid toGroupId)
        {
            // The transfer runs first so that the following query of toGroupId returns the moved
            // assets; every asset then in the target group, including any that were there before,
            // is flagged as changed.
            _dalteLorRepository.TransferAssetGroup(fromGroupId, toGroupId);
            foreach (var asset in GetDalteLorGroupAssets(toGroupId))
            {
                _dalteLorRepository.SetAssetChanged(asset.DalteLorAssetID);
            }
        }

        internal List<DalteLorAsset> GetDalteLorGroupAssets(Guid dalteLorGroupId)
        {
            // Maps each row of the repository's table to a DalteLorAsset through
            // Utils.DataTableToList.
            return Utils.DataTableToList<DalteLorAsset>(_dalteLorRepository.GetDalteLorGroupAssets(dalteLorGroupId));
        }

        internal List<ScanServer> GetDalteLorUrls()
        {
            return _dalteLorRepository.GetDalteLorUrls();
        }

        internal List<ScanServer> GetAllUrlsNotInGroup(Guid groupId)
        {
            return _dalteLorRepository.GetAllUrlsNotInGroup(groupId);
        }

        internal void DeleteGroupUrl(string serverName, Guid groupId)
        {
            // Removes the URL that matches both serverName and groupId, then flags the group.
            _dalteLorRepository.DeleteGroupUrl(serverName, groupId);
            _dalteLorRepository.SetGroupChanged(groupId);
        }

        /// <summary>
        /// Writes one new order per server key, then flags the group once; an empty dictionary
        /// still sets the flag.
        /// </summary>
        internal void ChangeUrlOrder(Guid groupId, Dictionary<string, int> orders)
        {
            foreach (var server in orders.Keys)
            {
                var order = orders[server];
                _dalteLorRepository.ChangeGroupUrlOrder(groupId, server, order);
            }

            _dalteLorRepository.SetGroupChanged(groupId);
        }

        internal void ChangeGroupName(Guid groupId, string name)
        {
            _dalteLorRepository.UpdateGroupName(groupId, name);
        }

        /// <summary>
        /// The state change and the changed flag go together here, so callers such as
        /// DeleteDalteLorAsset get the flag without setting it themselves.
        /// </summary>
        internal void SetAssetState(Guid dalteLorAssetId, DalteLorAssetState state)
        {
            _dalteLorRepository.ChangeDalteLorAssetState(dalteLorAssetId, state);
            _dalteLorRepository.SetAssetChanged(dalteLorAssetId);
        }

        internal void DeleteDalteLorAsset(Guid assetId)
        {
            // The asset is put in the Deleted state through SetAssetState rather than removed.
            SetAssetState(assetId, DalteLorAssetState.Deleted);
            _dalteLorRepository.SetAssetChanged(assetId);
        }

        /// <summary>
        /// The defaults (sort column 1, ascending, first page) are passed unchanged to the
        /// repository query.
        /// </summary>
        internal DataTable GetAssetsByGroupId(Guid groupDalteLorGroupId, int sort = 1, string order = "ASC", int page = 1)
        {
            return _dalteLorRepository.GetAssetsByGroupId(groupDalteLorGroupId, sort, order, page);
        }

        internal int GetTotalDalteLorAssetsByGroupId(Guid groupDalteLorGroupId)
        {
            return _dalteLorRepository.GetTotalDalteLorAssetsByGroupId(groupDalteLorGroupId);
        }

        internal DataTable GetSchedules()
        {
            return _dalteLorRepository.GetSchedules();
        }

        /// <summary>
        /// When relay is enabled but General.ServiceDown reports its server down, the loaded config
        /// is rewritten to show an error, ask for validation and turn off override. These changes
        /// are made only on the returned object; nothing is written back here.
        /// </summary>
        public DalteLorRelayConfig GetDalteLorRelayConfig()
        {
            var config = _dalteLorRepository.GetDalteLorRelayConfig();
            if (config.Enabled && General.ServiceDown(config.ServerName))
            {
                config.RelayErrorMessage = "Scanserver down.";
                config.RequestValidation = true;
                config.RequestOverride = false;
                config.OverrideAvailable = false;
            }

            return config;
        }

        public void SetRelayErrorMessage(string message)
        {
            _dalteLorRepository.SetRelayErrorMessage(message);
        }

        public void SetOverrideAvailable(bool isOverrideAvailable)
        {
            _dalteLorRepository.SetOverrideAvailable(isOverrideAvailable);
        }

        /// <summary>
        /// After the setting is stored, an DalteLorConfiguration update is raised so the change is
        /// passed on.
        /// </summary>
        public void SetRelayVerification(bool enabled)
        {
            _dalteLorRepository.EnableRelayVerification(enabled);
            UpdateController.Update(UpdateItem.DalteLorConfiguration);
        }

        /// <summary>
        /// Follows the same store-then-notify order as SetRelayVerification.
        /// </summary>
        public void SetRequestOverride(bool requestingOverride)
        {
            _dalteLorRepository.SetRequestOverride(requestingOverride);
            UpdateController.Update(UpdateItem.DalteLorConfiguration);
        }

        /// <summary>
        /// Stores the flag, then raises the DalteLorConfiguration update like the two setters
        /// above.
        /// </summary>
        public void SetRequestDisable(bool requestDisable)
        {
            _dalteLorRepository.SetRequestDisable(requestDisable);
            UpdateController.Update(UpdateItem.DalteLorConfiguration);
        }
    }
}
