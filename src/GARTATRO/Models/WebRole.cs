using System.Collections.Generic;

namespace GARTATRO.Models
{
    /// <summary>A user role (tsysRoles) with the Windows users and groups that hold it (tsysRoleMembers).</summary>
    public class WebRole
    {
        public int RoleID { get; set; }
        public string Name { get; set; }
        public List<string> Members { get; } = new List<string>();
    }
}
