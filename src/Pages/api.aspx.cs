/*
 * Passes each load to the shared API loader, then abandons the session so it does not outlive this
 * request.
 */
using System;
using GARTATRO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.Management;

public partial class api : NoViewStatePage, IReadOnlySessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.WS.Api.Load(sender, e);

        Session.Abandon();
    }
}
