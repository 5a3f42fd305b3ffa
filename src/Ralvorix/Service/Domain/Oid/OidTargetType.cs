/*
 * Target kinds numbered from 1, so a zero value matches no member.
 */
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Oid
{
    [ComVisible(false)]
    public enum OidTargetType
    {
		Asset = 1,
		AssetType = 2,
		AssetGroup = 3,
		DynamicAssetGroup = 4,
		IPRange = 5,
		Report = 6
    }
}
