/*
 * Carries a summary of an asset group: its id, status, config bytes and whether it is the default
 * group. Unlike AssetGroup it holds no asset list and sets no defaults, so Status starts at
 * default(AssetGroupStatus).
 */
using System;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class AssetGroupInfo
    {
        private Guid _id;
        private AssetGroupStatus _status;
        private byte[] _config;
        private bool _isDefault;

        public AssetGroupInfo()
        {
            
        }

        public Guid AssetGroupId
        {
            get { return _id; }
            set { _id = value; }
        }

        public AssetGroupStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public byte[] Config
        {
            get { return _config; }
            set { _config = value; }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }
    }
}
