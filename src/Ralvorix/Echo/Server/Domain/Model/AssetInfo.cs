/*
 * Carries a summary of one asset: its id, its status and the id of its asset group. No defaults
 * are set, so Status starts at default(AssetStatus), whereas the Asset constructor assigns Enabled
 * explicitly.
 */
using System;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class AssetInfo
    {
        private Guid _id;
        private AssetStatus _status;
        private Guid _assetGroupId;

        public AssetInfo()
        {
            
        }

        public Guid AssetId
        {
            get { return _id; }
            set { _id = value; }
        }

        public AssetStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public Guid AssetGroupId
        {
            get { return _assetGroupId; }
            set { _assetGroupId = value; }
        }
    }
}
