using System;
using Ralvorix.Service.Utilities.Counters;
using Ralvorix.Service.Utilities.DateSources;
using Ralvorix.Service.Utilities.Filters;
using Ralvorix.Service.Utilities.License.LicenseFactories;
using LibraryLicenseStatus = Ralvorix.Service.Utilities.License.LicenseStatus;

namespace GARTATRO
{
    /// <summary>
    /// The web console's licence: the key is read through the library's licence classes
    /// (RalvorixLicenseFactory), whose own rules give the status and edition; a key that cannot be
    /// read gives the library's unlicensed licence. FillLicenseWithDbData adds the agent rules.
    /// </summary>
    public class License
    {
        public License(string key)
        {
            Key = key;
            var license = new RalvorixLicenseFactory(new KeySource(key), new NoBlacklist(), new QueryCounter("SELECT COUNT(1) FROM tblAssets"),
                new QueryCounter("SELECT COUNT(1) FROM tsysASServers"), new Today()).Build();
            Status = (LicenseStatus)(int)license.Status;
            Edition = (LicenseEdition)(int)license.type;
            OrderReference = license.OrderReference;
            Validto = license.LicenseEndDate;
        }

        public string Key { get; }
        public LicenseStatus Status { get; }
        public LicenseEdition Edition { get; }
        public string OrderReference { get; }
        public DateTime Validto { get; }

        /// <summary>Agents may be added beyond the licensed ones while the agent trial runs.</summary>
        public bool AgentTrial { get; private set; }
        public int LicensedAgents { get; private set; }

        /// <summary>
        /// Reads the agent trial mode (tsysconfig.AgentsTrialMode = 1). Agent keys add agents only
        /// when they can be read; no key material is in the tree, so none can.
        /// </summary>
        public void FillLicenseWithDbData()
        {
            AgentTrial = Convert.ToInt32(DB.ExecuteScalar("SELECT AgentsTrialMode FROM tsysconfig")) == 1;
            LicensedAgents = 0;
        }

        /// <summary>Reads a key through the library's decoder, which needs key material that is not in the tree: it throws, and the factory falls back to its unlicensed licence.</summary>
        private class KeySource : ILicenseInformationSource
        {
            private readonly string _key;
            public KeySource(string key) { _key = key; }

            public LicenseInformation GetLicenseInformation(LibraryLicenseStatus? trialStatus = null)
            {
                new EncodedLicenseInformation(_key);
                throw new NotSupportedException("The licence key cannot be read.");
            }
        }

        private class NoBlacklist : IFilter<string>
        {
            public bool IsMatch(string obj) { return false; }
        }

        private class QueryCounter : ICounter
        {
            private readonly string _sql;
            public QueryCounter(string sql) { _sql = sql; }
            public int Count() { return Convert.ToInt32(DB.ExecuteScalar(_sql)); }
        }

        private class Today : IDateSource
        {
            public DateTime GetDate() { return DateTime.Today; }
        }
    }
}
