/*
 * Checks website access and the EditConfiguration role, then fills six help desk user grids with
 * Grid.Show and keeps the permission list as a plain table instead of a grid.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HelpdeskUsers/Default.aspx: the help desk's users, agents, teams with their
    /// members, and user roles with their members; its forms post to HelpdeskUsersActions.aspx.
    /// </summary>
    public class HelpdeskUsersPage : Page
    {
        protected GridView tblusers;
        protected GridView tblemailverification;
        protected GridView tblagents;
        protected GridView tblteams;
        protected GridView tblagentteam;
        protected GridView tblpermissions;
        protected GridView tblrolemembers;
        protected DataTable Permissions;

        protected void Page_Load(object sender, EventArgs e)
        {
            General.CheckWebsiteAccess();
            GARTATRO.User.Current().CheckRoleRedirect(Permission.EditConfiguration);

            // Users are listed by name with their roleid; the role names are in the tsysRoles grid
            // below.
            Grid.Show(tblusers, DB.ExecuteDataset("SELECT userid, name, email, userdomain, username, roleid, company, department FROM htblusers ORDER BY name"));
            Grid.Show(tblemailverification, DB.ExecuteDataset("SELECT userid, email FROM htblemailverification ORDER BY userid"));
            // The INNER JOIN leaves out agents whose userid has no htblusers row, and sorts agents
            // by that user's name.
            Grid.Show(tblagents, DB.ExecuteDataset("SELECT htblagents.agentid, htblagents.userid, htblusers.name, htblagents.active FROM htblagents INNER JOIN htblusers ON htblusers.userid = htblagents.userid ORDER BY htblusers.name"));
            Grid.Show(tblteams, DB.ExecuteDataset("SELECT teamid, teamname, color FROM htblteams ORDER BY teamname"));
            // Team membership rows carry the agent's webroleid per team, ordered by team then
            // agent.
            Grid.Show(tblagentteam, DB.ExecuteDataset("SELECT htblagentteam.teamid, htblagentteam.agentid, htblagentteam.webroleid FROM htblagentteam ORDER BY teamid, agentid"));
            Grid.Show(tblpermissions, DB.ExecuteDataset("SELECT roleid, name FROM tsysRoles ORDER BY name"));
            // Not bound to a grid; Permissions stays a DataTable for the page to use elsewhere.
            Permissions = DB.ExecuteDataset("SELECT PermissionID, Name FROM tsysPermissions ORDER BY Name");
            Grid.Show(tblrolemembers, DB.ExecuteDataset("SELECT RoleID, Member FROM tsysRoleMembers ORDER BY RoleID, Member"));
        }
    }
}
