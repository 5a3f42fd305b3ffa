/*
 * Holds one user's permission ids and checks whether they cover a required set.
 */
namespace Ralvorix.Service.Domain
{
    using System.Collections.Generic;
    using System.Linq;

    using Ralvorix.Service.Utilities.ELinq;

    public class UserPermissionInfo
    {
        public int UserId { get; }

        public List<int> PermissionIds { get; }

        public UserPermissionInfo(int userId, List<int> permissionIds)
        {
            UserId = userId;
            PermissionIds = permissionIds;
        }

        /// <summary>
        /// A requirement that IsNullOrEmpty accepts passes even when the user holds nothing. Except
        /// ignores duplicates, so required [3, 5, 5] against held [5, 3, 9] gives true, while [3,
        /// 7] gives false because 7 is missing.
        /// </summary>
        public bool HasAllPermissions(List<int> requiredPermissions)
        {
            if (requiredPermissions.IsNullOrEmpty())
            {
                return true;
            }

            if (PermissionIds.IsNullOrEmpty())
            {
                return false;
            }

            return !requiredPermissions.Except(PermissionIds).Any();
        }
    }
}
