using System;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>Scanning/Credentials/credentialsactions.aspx: runs the credential action that the request names (it writes its own answer).</summary>
    public class CredentialsactionsPage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Credentialsactions.Load(sender, e);
        }
    }
}
