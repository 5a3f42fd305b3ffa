/*
 * Checks website access and the EditConfiguration role, then binds seven help desk setup grids
 * straight from their tables through Grid.Show, each with a fixed column list or all columns and a
 * fixed order.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HelpdeskSetup/Default.aspx: the help desk's SLAs with their times, schedule
    /// types, business hours, deadlines, exclusions, shortcuts and settings; its forms post to HelpdeskSetupActions.aspx.
    /// </summary>
    public class HelpdeskSetupPage : Page
    {
        protected GridView tblslas;
        protected GridView tblscheduletypes;
        protected GridView tblbusinesshours;
        protected GridView tbldeadlines;
        protected GridView tblexclusions;
        protected GridView tblshortcuts;
        protected GridView tblsetup;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both checks run before any table is read.
            General.CheckWebsiteAccess();
            GARTATRO.User.Current().CheckRoleRedirect(Permission.EditConfiguration);

            Grid.Show(tblslas, DB.ExecuteDataset("SELECT slaid, name, initial, resolved, hours, enabled, sortorder FROM htblsla ORDER BY sortorder"));
            Grid.Show(tblscheduletypes, DB.ExecuteDataset("SELECT typeid, name, color, agentavailable, [default] FROM htblscheduletypes ORDER BY name"));
            // Business hours and setup are read whole with SELECT *, so their grids show every
            // column the tables have.
            Grid.Show(tblbusinesshours, DB.ExecuteDataset("SELECT * FROM htblbusinesshours"));
            // Brackets keep keyword-like column names such as [time], [default] and [key] from
            // being read as SQL.
            Grid.Show(tbldeadlines, DB.ExecuteDataset("SELECT deadlineid, image, [time], description FROM htbldeadlines ORDER BY [time]"));
            Grid.Show(tblexclusions, DB.ExecuteDataset("SELECT assignexclusionid, type, typeid FROM htblassignexclusions ORDER BY type, typeid"));
            Grid.Show(tblshortcuts, DB.ExecuteDataset("SELECT keyid, code, [key], effect FROM htblshortcuts ORDER BY keyid"));
            Grid.Show(tblsetup, DB.ExecuteDataset("SELECT * FROM htblsetup"));
        }
    }
}
