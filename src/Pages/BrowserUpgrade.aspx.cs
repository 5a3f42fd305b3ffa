/*
 * Page code-behind with an empty load handler; only its markup renders.
 */
using System;
using System.Web;

public partial class BrowserUpgrade : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
