using System;
using Ralvorix.Service.Utilities.Counters;
using Ralvorix.Service.Utilities.License.Permissions;
using Ralvorix.Service.Utilities.Limits;

namespace Ralvorix.Service.Utilities.License
{
    /// <summary>
    /// A trial license.
    /// </summary>
    public class TrialLicense : ILicense, IDeploymentPermission, ISqlServerScanningPermission, IAssetLimit, IScanserverLimit, IRunRalvorixPermission, IWindowsClusterScanningPermission
    {
        /// <summary>
        /// Caps the licensed asset count at 100 and the scan server count at 1, each checked
        /// against a live counter on every call.
        /// </summary>
        public TrialLicense(LicenseStatus status, DateTime end, ICounter licensedAssetCounter, ICounter scanServerCounter)
        {
            Status = status;
            End = end;
            // Over the limit only once the counter exceeds 100, so exactly 100 assets still pass.
            _assetLimit = new CounterLimit(100, licensedAssetCounter);
            _scanServerLimit = new CounterLimit(1, scanServerCounter);
        }

        /// <summary>
        /// A public mutable field, unlike Status, so End can be changed after construction and
        /// ToString reflects it.
        /// </summary>
        public DateTime End;
        public LicenseStatus Status { get; }
        private readonly ILimit _assetLimit;
        private readonly ILimit _scanServerLimit;

        /// <summary>
        /// The deployment of agents and scanners is enabled
        /// </summary>
        /// <returns>true if this license allows deployment.</returns>
        public bool IsDeploymentAllowed()
        {
            return true;
        }

        /// <summary>
        /// Allows the scanning of SQLServer instances
        /// </summary>
        /// <returns>true if this license allows this</returns>
        public bool IsSqlServerScanningAllowed()
        {
            return true;
        }

        /// <summary>
        /// Check if the configured license has been exceeded.
        /// </summary>
        /// <returns>true if the asset licenses is exceeded</returns>
        public bool IsOverAssetLimit()
        {
            return _assetLimit.IsOverLimit();
        }

        /// <summary>
        /// Check if the configured license has been exceeded.
        /// </summary>
        /// <returns>true if the Scanserver licenses is exceeded</returns>
        public bool IsOverScanServerLimit()
        {
            return _scanServerLimit.IsOverLimit();
        }

        /// <summary>
        /// Returns the maximum amount of scan servers for this license
        /// </summary>
        /// <returns></returns>
        public int GetScanServerLimit()
        {
            // Kept equal to the limit passed to the scan server CounterLimit; changing one without
            // the other makes reports and checks disagree.
            return 1;
        }

        /// <summary>
        /// Ralvorix can be run normally
        /// </summary>
        /// <returns>true if this license allows this</returns>
        public bool IsAllowedToRunRalvorix()
        {
            return true;
        }

        /// <summary>
        /// Checks if this is a trial license
        /// </summary>
        /// <returns></returns>
        public bool IsTrialLicenseAllowed()
        {
            // Returns false even though this class is the trial license.
            return false;
        }

        public override string ToString()
        {
            var result = "This is a trial license which expires on " + End;
            // A valid key adds nothing to the text; any other status is appended so expired or
            // invalid trials show why.
            if (Status != LicenseStatus.ValidKey)
            {
                result += ", Status: " + Status;
            }
            return result;
        }

        public bool HasAccessToFeatures()
        {
            return true;
        }

        /// <summary>
        /// Scanning of windows clusters is enabled
        /// </summary>
        /// <returns>true if this license allows this</returns>
        public bool IsWindowsClusterScanningAllowed()
        {
            // Cluster scanning stays allowed after the key expires; every other status denies it.
            return Status == LicenseStatus.ValidKey || Status == LicenseStatus.ExpiredKey;
        }
    }
}
