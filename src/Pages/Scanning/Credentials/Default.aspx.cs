using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO.CF;



public partial class scanning_Credentials_Default : GARTATRO.NoViewStatePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Work is delegated to GARTATRO.CF.Credentials; this page adds no view state of its own.
        GARTATRO.CF.Credentials.Load();
    }
}
