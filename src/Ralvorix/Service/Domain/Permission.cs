/*
 * Names a permission, with an icon and the roles that hold it.
 */
namespace Ralvorix.Service.Domain
{
    using System.Collections.Generic;

    public class Permission
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public List<Role> Roles { get; set; }

        public string Icon { get; set; }

        /// <summary>
        /// Starts Roles empty, so it reads as an empty list rather than null.
        /// </summary>
        public Permission()
        {
            Roles = new List<Role>();
        }
    }
}
