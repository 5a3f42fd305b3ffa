using System;
using System.Web;
using GARTATRO.Models;
using GARTATRO.WS;

namespace ASP
{
    /// <summary>
    /// The site's application class, named to the host by web/bin/App_global.asax.compiled: it sets the
    /// database info and the sign-in check, then hands the application and session events to the static Global.
    /// </summary>
    public class global_asax : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            WebUser.CredentialCheck = new WindowsLogon.AccountsFileLogon();
            Global.SetDatabaseInfo();
            Global.Application_Start(sender, e);
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            Global.Application_BeginRequest(sender, e);
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            Global.Application_Error(sender, e);
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            Global.Session_Start(sender, e);
        }

        protected void Session_End(object sender, EventArgs e)
        {
            Global.Session_End(sender, e, Session, Application);
        }
    }
}
