/*
 * Master-page code-behind with typed accessors that cast the request's profile and application
 * object to their concrete classes on each read.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class helpdesk_helpdesk_master : GARTATRO.AppMaster
{
    protected new System.Web.Profile.DefaultProfile Profile
    {
        // Reads Context.Profile on each access, so the value reflects the current request only.
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }
}
