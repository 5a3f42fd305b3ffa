/*
 * Page code-behind whose load event hands off to GARTATRO.CF.CredentialsMappings.Load, which may
 * fill the public CredentialMappings field by reference.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using GARTATRO;
using GARTATRO.Models;
using GARTATRO.CF;

public partial class Scanning_Credentials_CredentialsMappings : System.Web.UI.Page
{
    /// <summary>
    /// Null by default; the tuple pairs an int with mappings keyed by string.
    /// </summary>
    public Tuple<int, Dictionary<string, CredentialMapping>> CredentialMappings;

    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.CF.CredentialsMappings.Load(sender, e, ref CredentialMappings);
    }
}
