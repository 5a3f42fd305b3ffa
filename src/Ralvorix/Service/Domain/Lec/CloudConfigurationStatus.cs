using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Lec
{
    /// <summary>
    /// Values are explicit, so keep these numbers stable if they are stored or exchanged.
    /// </summary>
    [ComVisible(false)]
    public enum CloudConfigurationStatus
    {
        Unlinked        = 0x0, //No link between config and cloud tenant.
        Linked          = 0x1, //A link has been established (also at OBM).
        Synced          = 0x2, //A link has been established and has at least once been synced successfully.
        Obsolete        = 0x3, //The cloud tenant has been removed.
        Syncing         = 0x4, //Waiting for end of sync, not relevant when syncing through service, as sync is atomic event.
        Error           = 0x5, //Sync error, scan/service/API was unreachable.
    }
}
