/*
 * Holds an asset status and a custom asset state, both starting at 1. Enabled is 2 here but 1 in
 * Ralvorix.Echo.Server.Domain.Enum.AssetStatus, so the two match by name, not by number.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Enums
{
    [ComVisible(false)]
    public enum AssetStatus
    {
        Undefined = 1,
        Enabled = 2,
        Disabled = 3,
        Deleted = 4
    }

    /// <summary>
    /// Values run from Active 1 to Stock 9. A Description gives display text where the name lacks
    /// spaces or an apostrophe.
    /// </summary>
    [ComVisible(false)]
    public enum AssetCustomStateEnum
    {
        Active = 1,
        [Description("Non-active")]
        NonActive,
        Sold,
        Stolen,
        Broken,
        [Description("Don't show")]
        DontShow,
        Spare,
        [Description("In repair")]
        InRepair,
        Stock
    }
}
