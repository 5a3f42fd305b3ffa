/*
 * Holds application install states, hidden from COM. Values run from 1 to 5, so zero, the default,
 * is no member.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.AirWatch.Enum
{
    [ComVisible(false)]
    public enum AirWatchApplicationStatus
    {
        /// <summary>
        /// Each Description gives display text, with spaces where the member name has none.
        /// </summary>
        [Description("Pending Install")]
        PendingInstall = 1,
        [Description("Installed")]
        Installed = 2,
        [Description("Pending Removal")]
        PendingRemoval = 3,
        [Description("Removed")]
        Removed = 4,
        [Description("Unknown")]
        Unknown = 5
    }
}
