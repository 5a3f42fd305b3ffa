/*
 * Code-behind for the cache-refresh page, giving typed access to the request's profile and the
 * global application instance through casts.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class helpdesk_refreshcache : GARTATRO.NoViewStatePage
{
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        // Each read casts Context.ApplicationInstance afresh, and it fails if that object is not
        // ASP.global_asax.
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }
}
