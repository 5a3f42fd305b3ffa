/*
 * Collects id lists that describe changes to a company's setup: added asset groups; deleted,
 * enabled and disabled assets; and a map of changed asset group ids. The constructor creates none
 * of these collections, so every property is null until assigned, and readers must check before
 * iterating.
 */
using System;
using System.Collections.Generic;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class CompanyConfiguration
    {
        private List<Guid> _addedAssetGroupIds;
        private List<Guid> _deletedAssetIds;
        private List<Guid> _enabledAssetIds;
        private List<Guid> _disabledAssetIds;
        private Dictionary<Guid, Guid> _changedAssetGroupIds;

        public CompanyConfiguration()
        {

        }

        public List<Guid> AddedAssetGroupIds
        {
            get { return _addedAssetGroupIds; }
            set { _addedAssetGroupIds = value; }
        }

        public List<Guid> DeletedAssetIds
        {
            get { return _deletedAssetIds; }
            set { _deletedAssetIds = value; }
        }

        public List<Guid> EnabledAssetIds
        {
            get { return _enabledAssetIds; }
            set { _enabledAssetIds = value; }
        }

        public List<Guid> DisabledAssetIds
        {
            get { return _disabledAssetIds; }
            set { _disabledAssetIds = value; }
        }

        /// <summary>
        /// Keys are unique, so Add with an existing key throws, while the indexer overwrites the
        /// stored value.
        /// </summary>
        public Dictionary<Guid, Guid> ChangedAssetGroupIds
        {
            get { return _changedAssetGroupIds; }
            set { _changedAssetGroupIds = value; }
        }
    }
}
