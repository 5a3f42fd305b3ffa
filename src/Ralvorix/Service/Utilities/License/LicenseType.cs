/*
 * License tiers numbered from 0 to 10 without gaps, with Unlicensed, at 0, as the default. Each
 * member repeats the same two suppressions of the CA1720 and CA1728 naming rules. These affect
 * code analysis only, not runtime values, and the System.Diagnostics.CodeAnalysis import supplies
 * the attribute.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralvorix.Service.Utilities.License
{
    public enum LicenseType
    {
        /// <summary>
        /// Attributes apply only to the member that follows them, so every member must repeat the
        /// pair.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        Unlicensed = 0,

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        Trial = 1,

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        Standard = 2,

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        Professional = 3,

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        Premium = 4,

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        Consultant = 5,

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        Enterprise = 6,

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        NetworkSupport = 7,

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        Ultimate = 8,

        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        Corporate = 9,

        /// <summary>
        /// AssetsLimited is the highest value; because every value is explicit, adding a tier
        /// anywhere renumbers none of the others.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [SuppressMessage("Microsoft.Naming", "CA1728")]
        AssetsLimited = 10
    }
}
