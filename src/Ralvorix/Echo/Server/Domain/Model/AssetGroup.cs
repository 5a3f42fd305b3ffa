/*
 * Models an asset group as an EntityBase with a relay key, an updated flag, a default-group flag,
 * raw config bytes, a status and the list of its assets. A new group starts enabled, not default
 * and with an empty asset list. IsUpdated, RelayKey and Config keep their type defaults of false,
 * Guid.Empty and null.
 */
using System;
using System.Collections.Generic;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class AssetGroup : EntityBase
    {
        private bool _isUpdated;
        private Guid _relayKey;
        private bool _isDefaultGroup;
        private byte[] _config;
        private AssetGroupStatus _status;
        private List<Asset> _assets;

        public AssetGroup()
        {
            Assets = new List<Asset>();
            IsDefaultGroup = false;
            Status = AssetGroupStatus.Enabled;
        }

        public bool IsUpdated
        {
            get { return _isUpdated; }
            set { _isUpdated = value; }
        }

        public Guid RelayKey
        {
            get { return _relayKey; }
            set { _relayKey = value; }
        }

        public bool IsDefaultGroup
        {
            get { return _isDefaultGroup; }
            set { _isDefaultGroup = value; }
        }

        /// <summary>
        /// Stored as an opaque byte array; this class neither parses nor validates it.
        /// </summary>
        public byte[] Config
        {
            get { return _config; }
            set { _config = value; }
        }

        public AssetGroupStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public List<Asset> Assets
        {
            get { return _assets; }
            set { _assets = value; }
        }
    }
}
