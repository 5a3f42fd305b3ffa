/*
 * Reads asset groups from tblAssetGroups, either all of them sorted by name or one by id.
 */
using System.Collections.Generic;
using System.Linq;
using GARTATRO.Models;

namespace GARTATRO.DAL
{
    /// <summary>The asset groups of tblAssetGroups.</summary>
    public class AssetGroupRepository
    {
        /// <summary>
        /// The aliases rename the columns to AssetGroupId and Name for the AssetGroup objects; both
        /// methods append their own clause to this text.
        /// </summary>
        private const string Select = "SELECT AssetGroupID AS AssetGroupId, AssetGroup AS Name FROM tblAssetGroups";

        public List<AssetGroup> GetAssetGroups()
        {
            return Utils.DataTableToList<AssetGroup>(DB.ExecuteDataset(Select + " ORDER BY AssetGroup"));
        }

        /// <summary>Null when no group has this id.</summary>
        public AssetGroup GetAssetGroup(int id)
        {
            return Utils.DataTableToList<AssetGroup>(DB.ExecuteDataset(Select + " WHERE AssetGroupID = @id", DB.NewDBParameter("@id", id)))
                .FirstOrDefault();
        }
    }
}
