using System;
using System.Web;
using GARTATRO;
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

        /// <summary>
        /// The sign-in stand-in takes the part of the host's Windows authentication: a request whose session has
        /// not signed in is sent to login.aspx and ends there, before its page runs. login.aspx and api.aspx (which
        /// Session_Start lets through) run, and so do requests without a session (the files a page loads).
        /// </summary>
        protected void Application_PostAcquireRequestState(object sender, EventArgs e)
        {
            if (Context.Session == null || (Session["Webuser"] is WebUser user && user.IsAuthenticated))
                return;
            string path = Request.Url.AbsolutePath.ToLowerInvariant();
            if (path.EndsWith("/login.aspx") || path.EndsWith("/api.aspx"))
                return;
            if (!Response.IsRequestBeingRedirected)
            {
                Response.Expires = -1;
                Response.Redirect(General.PathPrefix() + "login.aspx", false);
            }
            CompleteRequest();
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
