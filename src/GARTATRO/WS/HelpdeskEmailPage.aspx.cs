/*
 * Fills the help desk e-mail configuration grids after the EditConfiguration role check. Most
 * grids bind straight query results; the account status grid is built from the rows that
 * HelpdeskEmailActions.TestEmailAccounts returns, and the template grid from the cached outgoing
 * e-mail templates, each shaped into an untyped DataTable before Grid.Show binds it.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Extensions;

namespace GARTATRO.WS
{
    /// <summary>
    /// configuration/HelpdeskEmail/Default.aspx: the help desk's mailboxes with their status (as
    /// HelpdeskEmailActions.TestEmailAccounts gives it), e-mail settings and filters, outgoing
    /// e-mail templates, dispatching rules and automatic closing rules; its forms post to
    /// HelpdeskEmailActions.aspx.
    /// </summary>
    public class HelpdeskEmailPage : Page
    {
        protected GridView tblemailaccounts;
        protected GridView tblaccountstatus;
        protected GridView tblemailsetup;
        protected GridView tblemailfilters;
        protected GridView tbltemplates;
        protected GridView tbldispatching;
        protected GridView tblautomaticclose;

        protected void Page_Load(object sender, EventArgs e)
        {
            GARTATRO.User.Current().CheckRoleRedirect(Permission.EditConfiguration);

            Grid.Show(tblemailaccounts, DB.ExecuteDataset(@"SELECT accountid, displayname, address, [default], noincoming, incomingmailserver, serverport,
                inboxfolders, archivefolder, trashfolder, nooutgoing, SMTPserver, SMTPport FROM htblemailaccounts ORDER BY displayname"));

            // Columns are added by name only, so every value is stored as a string; their order
            // must match the order of each status row.
            var status = new DataTable();
            foreach (string column in new[] { "accountid", "status", "address", "displayname", "incoming", "outgoing", "lasttried" })
                status.Columns.Add(column);
            // Each AddedRows entry is one account's values; an entry longer than the seven columns
            // makes Rows.Add throw.
            foreach (string[] row in HelpdeskEmailActions.TestEmailAccounts(true).AddedRows)
                status.Rows.Add(row.Cast<object>().ToArray());
            Grid.Show(tblaccountstatus, status);

            Grid.Show(tblemailsetup, DB.ExecuteDataset("SELECT * FROM htblemailsetup"));
            Grid.Show(tblemailfilters, DB.ExecuteDataset("SELECT * FROM htblemailfilters ORDER BY type, filterid"));

            var templates = new DataTable();
            foreach (string column in new[] { "templateid", "name", "replytype", "states", "types", "priorities", "addnotehistory", "enabled" })
                templates.Columns.Add(column);
            // Only outgoing templates, sorted by name; values go in the column order above, with
            // the reply type shown through its Description attribute and the ticket states, types
            // and priorities as the template's printed lists.
            foreach (var template in EmailTemplateController.GetCachedEmailTemplates().Values.Where(t => t.Outgoing).OrderBy(t => t.Name))
                templates.Rows.Add(template.TemplateID, template.Name, template.ReplyType.GetDescription(), template.PrintTicketStates(),
                    template.PrintTicketTypes(), template.PrintPriorities(), template.AddNoteHistory, template.Enabled);
            Grid.Show(tbltemplates, templates);

            // Dispatching rules keep their sortorder, the order the grid lists them in.
            Grid.Show(tbldispatching, DB.ExecuteDataset("SELECT ruleid, name, description, enabled, stopdispatching FROM htblspecialrules ORDER BY sortorder"));
            Grid.Show(tblautomaticclose, DB.ExecuteDataset(@"SELECT autocloseid, name, time1, day1, time2, day2, time3, day3, mail1, mail2
                FROM htblautomaticclose ORDER BY name"));
        }
    }
}
