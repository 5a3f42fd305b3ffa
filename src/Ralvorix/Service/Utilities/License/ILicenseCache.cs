/*
 * Holds the current license with its type, status, trial and fresh-install flags. It is refreshed
 * from a database connection and an optional last-update time.
 */
using System;
using System.Data;

namespace Ralvorix.Service.Utilities.License
{
    public interface ILicenseCache
    {
        bool HasLicense { get; }

        bool IsTrialLicense { get; }

        bool IsFreshInstall { get; }

        ILicense License { get; }
        void RefreshLicense(DateTime? lastUpdate, IDbConnection conn);

        LicenseType LicenseType { get; }
        LicenseStatus LicenseStatus { get; }
    }
}
