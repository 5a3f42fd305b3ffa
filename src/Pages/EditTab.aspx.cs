/*
 * Renames a tab and, for users with the tab admin right, changes whether it is shared across
 * pages. A first load with a tabID query fills the name box and sharing checkbox from the tab row,
 * stores the id in txtTabID, and hides the sharing controls for helpdesk tabs. On postback the
 * posted tabID drives a permission check, then the rename, then the sharing update. The sharing
 * update moves the tab's sort position to one side of the page's main tab.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using GARTATRO;
using System.Linq;
using System.Security.Cryptography;
using System.Web.UI.WebControls;



public partial class EditTab : NoViewStatePage, IReadOnlySessionState
{
    public string pageid = "0";

    /// <summary>
    /// Tab being edited. It is parsed from the request on every load and read by each helper, so it
    /// must be set before UpdateTab, PopulateTab or makeTabGlobal runs.
    /// </summary>
    public int tabid;
    public bool helpdesk;

    protected void Page_Load(object sender, EventArgs e)
    {

        HttpContext context = HttpContext.Current;
        GARTATRO.User.Current().CheckRoleRedirect(GARTATRO.Enums.Permission.Tab);

        //check if user has admin right
        if (GARTATRO.User.Current().IsInRole(GARTATRO.Enums.Permission.AdminTab))
        {
            globalConfig.Visible = true;
        }

        if (IsPostBack)
        {
            // Convert.ToInt32 yields 0 when tabID is absent and throws on non-numeric text.
            tabid = Convert.ToInt32(Request["tabID"]);

            DataTable dt = GARTATRO.DB.ExecuteDataset("SELECT GlobalTabs, Helpdesk, PageID FROM tsysWebTabs WHERE TabID = @p1", GARTATRO.DB.NewDBParameter("@p1", tabid));

            // A shared tab stays locked for users without the tab admin right, and a tab that is not
            // shared belongs to the user's own page; a missing TabID row throws here.
            if ((bool)dt.Rows[0]["GlobalTabs"] ? GARTATRO.User.Current().IsInRole(GARTATRO.Enums.Permission.AdminTab) : Convert.ToInt32(dt.Rows[0]["PageID"]) == GARTATRO.User.Current().PageID)
            {
                // The rename runs before the sharing update, and UpdateTab writes the encoded new
                // name into the response.
                UpdateTab(Request.Form["txtTabs"]);
                // Helpdesk tabs are always saved as not shared, whatever the box says; only the tab
                // admin right sets the sharing.
                if (GARTATRO.User.Current().IsInRole(GARTATRO.Enums.Permission.AdminTab))
                    makeTabGlobal(Utils.FixDbNull<bool>(dt.Rows[0]["Helpdesk"]) ? false : isGlobal.Checked);
            }
        }

        else
        {
            if (Request.QueryString["tabID"] != null)
            {
                pageid = GARTATRO.User.Current().PageID.ToString();
                tabid = Convert.ToInt32(Request.QueryString["tabID"]);
                pageid = "0";
                txtTabID.Value = tabid.ToString();

                // Hiding the sharing controls for helpdesk tabs matches the postback rule that
                // never saves them as shared.
                if (Utils.FixDbNull<bool>(DB.ExecuteScalar("SELECT Helpdesk FROM tsysWebTabs WHERE TabID = @p1", DB.NewDBParameter("@p1", tabid))))
                {
                    globalConfig.Visible = false;
                }

                PopulateTab();
            }

        }

    }



    private void UpdateTab(string newName)
    {

        // Without the admin right, only tabs whose GlobalTabs is false are renamed; the cast
        // throws if the row is missing or the column is null.
        if (GARTATRO.User.Current().IsInRole(GARTATRO.Enums.Permission.AdminTab) || !(bool)GARTATRO.DB.ExecuteScalar("SELECT GlobalTabs FROM tsysWebTabs WHERE TabID = @p1", DB.NewDBParameter("@p1", tabid)))
        {
            DB.ExecuteNonQuery("update tsysWebTabs set TabName=@TabName where TabID=@TabID" , DB.NewDBParameter("@TabName", newName), DB.NewDBParameter("@TabID", tabid));
            Response.Write(HttpUtility.HtmlEncode(newName));
        }
    }

    private void PopulateTab()
    {

        DataTable data = DB.ExecuteDataset("select * from tsysWebTabs where TabID=@p1", DB.NewDBParameter("@p1", tabid));
        if (data.Rows.Count > 0)
        {                
            txtTabs.Value = data.Rows[0]["TabName"].ToString();

            //if it's a globla tab check if it's global.

            string globaltabs = data.Rows[0]["Globaltabs"].ToString();
            // ToString of a DBNull gives an empty string, so a null GlobalTabs leaves the checkbox
            // at its default.
            if (globaltabs != null && !globaltabs.Equals(""))
            {
                // Parses the text form of the column value, such as "True".
                isGlobal.Checked = Convert.ToBoolean(data.Rows[0]["Globaltabs"].ToString());
            }


        }
        data = null;
    }

    private void makeTabGlobal(bool isGlobal)
    {
        // Enforces the tab admin right here as well, independent of the caller's check.
        GARTATRO.User.Current().CheckRoleRedirect(GARTATRO.Enums.Permission.AdminTab);
        
        //make sure the sortorder is correct
        DataTable dt = DB.ExecuteDataset("select GlobalTabs, Sortorder, PageID from tsysWebTabs where TabID = @tabid", DB.NewDBParameter("@tabid", tabid));
        
        bool sortTab = Boolean.Parse(dt.Rows[0]["GlobalTabs"].ToString());
        int sort = int.Parse(dt.Rows[0]["Sortorder"].ToString());
        int pageid = int.Parse(dt.Rows[0]["PageID"].ToString());        
        
        // The sort order is recomputed only when the sharing flag actually changes; otherwise the
        // current Sortorder is written back as it was.
        bool nochange = isGlobal == sortTab;

     
        
        if (!nochange)
        {
            // Sort position of the tab named 'Main page' on this tab's page; parsing throws if the
            // page has no such tab.
            int mp = int.Parse(DB.ExecuteScalar("select Sortorder from tsysWebTabs where TabName = 'Main page' and PageID = @pageid", DB.NewDBParameter("@pageid", pageid)).ToString());

            if (isGlobal)
            {
                // Example: with 'Main page' at Sortorder 5, a tab made shared gets 4 and one made
                // unshared gets 6; no other tabs are renumbered.
                sort = mp - 1; //global tabs are on the left site.
            }
            else
            {
                sort = mp + 1;
            }
            
        }

        // The bool is stored as 0 or 1.
        DB.ExecuteNonQuery("update tsysWebTabs set GlobalTabs=@globaltabs, Sortorder = @Sortorder where TabID=@tabid", DB.NewDBParameter("@globaltabs", Convert.ToInt32(isGlobal)), DB.NewDBParameter("@Sortorder", sort), DB.NewDBParameter("@tabid", tabid));
    }

}
