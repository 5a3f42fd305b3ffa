/*
 * Immutable holder for decoded license values. They are set once in the constructor and exposed
 * only through read-only properties.
 */
using System;

namespace Ralvorix.Service.Utilities.License.LicenseFactories
{
    /// <summary>
    /// Decoded license values. AllowedAssets -2 means a zero-asset counted limit, and other
    /// non-positive values mean no counter is used (see RalvorixLicense).
    /// </summary>
    public class LicenseInformation
    {
        private readonly DateTime _date;
        private readonly LicenseType _type;
        private readonly string _orderReference;
        private readonly int _allowedServers;
        private readonly int _allowedAssets;
        private readonly bool _authorised;
        
        /// <summary>
        /// allowedAssets comes before allowedServers here, the reverse of the field and property
        /// order, so positional callers must keep this order. RalvorixLicenseFactory passes both by
        /// name.
        /// </summary>
        public LicenseInformation(DateTime date, LicenseType type, string orderReference, int allowedAssets, int allowedServers, bool authorised)
        {
            _date = date;
            _type = type;
            _orderReference = orderReference;
            _allowedAssets = allowedAssets;
            _allowedServers = allowedServers;
            _authorised = authorised;
        }

        public DateTime Date => _date;
        public LicenseType Type => _type;
        public string OrderReference => _orderReference;
        public int AllowedServers => _allowedServers;
        public int AllowedAssets => _allowedAssets;
        public bool Authorised => _authorised;
    }
}
