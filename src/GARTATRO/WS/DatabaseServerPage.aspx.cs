using System;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// The scanning servers' settings page: the server chosen by ?Server= (else the first), its cleanup,
    /// service, proxy and event log settings in the form that DatabaseServer.Load fills and saves.
    /// </summary>
    public class DatabaseServerPage : Page
    {
        protected string Servername, Scanserver;
        protected DataTable Servers;

        protected void Page_Load(object sender, EventArgs e)
        {
            DatabaseServer.Load(ref Servername, ref Scanserver, ref Servers);
        }

        protected static string H(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
