/*
 * Models an asset as an EntityBase with a parent asset group id, a status, an add date and a list
 * of AssetData records. The constructor sets Status to Enabled and starts with an empty data list,
 * so a new asset counts as enabled until changed.
 */
using System;
using System.Collections.Generic;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class Asset : EntityBase
    {
        private Guid _agentId;
        private AssetStatus _status;
        private DateTime _addDate;
        private List<AssetData> _assetDataList;

        public Asset()
        {
            AssetDataList = new List<AssetData>();
            Status = AssetStatus.Enabled;
        }

        public Guid AssetGroupId
        {
            get { return _agentId; }
            set { _agentId = value; }
        }

        public AssetStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// The constructor does not set AddDate, so it stays DateTime.MinValue until assigned.
        /// </summary>
        public DateTime AddDate
        {
            get { return _addDate; }
            set { _addDate = value; }
        }

        public List<AssetData> AssetDataList
        {
            get { return _assetDataList; }
            set { _assetDataList = value; }
        }
    }
}
