/*
 * Names a role and the permissions linked to it; the constructor starts Permissions as an empty
 * list.
 */
namespace Ralvorix.Service.Domain
{
    using System.Collections.Generic;

    public class Role
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public List<Permission> Permissions { get; set; }

        public Role()
        {
            Permissions = new List<Permission>();
        }
    }
}
