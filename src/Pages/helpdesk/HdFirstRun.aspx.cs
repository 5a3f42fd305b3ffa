/*
 * Page code-behind that exposes the current request's profile and application object under
 * concrete types, so page code can use them without casting.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class helpdesk_HdFirstRun : GARTATRO.NoViewStatePage
{
    protected new System.Web.Profile.DefaultProfile Profile
    {
        // The cast throws InvalidCastException whenever the configured profile is not a
        // DefaultProfile.
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }
}
