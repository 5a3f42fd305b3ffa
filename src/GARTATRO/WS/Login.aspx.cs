using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.WS
{
    /// <summary>
    /// The sign-in page that Session_Start sends unauthenticated sessions to: it starts the session
    /// with the given Windows account and then returns to the page that was first asked for.
    /// </summary>
    public class Login : Page
    {
        protected TextBox Domain;
        protected TextBox UserName;
        protected TextBox Password;
        protected Label Message;

        protected void SignIn_Click(object sender, EventArgs e)
        {
            if (Domain.Text.Trim() != "" && UserName.Text.Trim() != "" && Password.Text != "")
                Global.ContinueSessionStart(Domain.Text.Trim(), UserName.Text.Trim(), Password.Text);
            if (!(Session["Webuser"] is WebUser user) || !user.IsAuthenticated)
            {
                Message.Text = WebUser.BadCredentials;
                return;
            }

            string url = General.PathPrefix() + "Default.aspx";
            lock (CacheController.GetFromCache(CacheItem.LoginReturn_lock))
            {
                var returns = (Dictionary<string, string>)CacheController.GetFromCache(CacheItem.LoginReturn);
                if (returns.ContainsKey(Session.SessionID))
                {
                    url = returns[Session.SessionID];
                    returns.Remove(Session.SessionID);
                }
            }
            Response.Redirect(url, false);
        }
    }
}
