/*
 * Models a company as an EntityBase with an enabled flag, its asset groups and an agent key. The
 * group list starts empty, while Enabled defaults to false and AgentKey to Guid.Empty, so a new
 * company is disabled until Enabled is set.
 */
using System;
using System.Collections.Generic;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class Company : EntityBase
    {
        private bool _enabled;
        private List<AssetGroup> _assetGroups;
        private Guid _agentkey;

        public Company()
        {
            AssetGroups = new List<AssetGroup>();
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public List<AssetGroup> AssetGroups
        {
            get { return _assetGroups; }
            set { _assetGroups = value; }
        }

        public Guid AgentKey
        {
            get { return _agentkey; }
            set { _agentkey = value; }
        }
    }
}
