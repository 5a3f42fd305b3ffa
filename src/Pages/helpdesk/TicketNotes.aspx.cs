/*
 * Checks the current user's website access, then has a shared loader fill the notes and ticket
 * tables, the subtype and the notes-per-page fields.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public class helpdesk_TicketNotes : GARTATRO.NoViewStatePage, System.Web.SessionState.IRequiresSessionState
{
    public DataTable notes;
    public DataTable ticketdata;
    public int subtype = 0;

    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.User.Current().CheckUserWebsiteAccess();

        // Each field is passed by ref, so the loader can replace it; subtype starts at 0 and
        // maxnotesperpage at 50 unless the loader changes them.
        GARTATRO.WS.TicketNotes.Load(sender, e, ref notes, ref ticketdata, ref subtype, ref maxnotesperpage);
       
    }

    public int maxnotesperpage = 50;
}
