/*
 * Page code-behind whose Page_Load passes both credential tables, the hasherror flag and amount by
 * reference to GARTATRO.CF.CurrentCredentials.Load. CheckLoginAssigned turns a login into HTML for
 * output.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using GARTATRO;
using GARTATRO.CF;

public partial class Scanning_Credentials_CurrentCredentials : System.Web.UI.Page
{
    public int amount;
    public bool hasherror;
    public DataTable credentials = new DataTable();
    public DataTable globalcredentials = new DataTable();
    public System.Collections.Generic.List<string> UniqueIps = new System.Collections.Generic.List<string>();

    public DataTable Uniqueipcredentials;
    public DataTable Uniquewindowscredentials;

    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.CF.CurrentCredentials.Load(sender, e, ref credentials, ref globalcredentials, ref hasherror, ref amount);
    }


    public string CheckLoginAssigned(string login)
    {

        // Only the exact empty string gets the red warning. Any other value, including whitespace,
        // goes to the encoding branch.
        if (login == "")
        {

            return "<span style='color: rgb(255, 0, 0);'>no login assigned</span>";
        }

        else
        {
            // Encoding stops characters such as < in a login from being read as markup.
            return Server.HtmlEncode(login);
        }

    }
}
