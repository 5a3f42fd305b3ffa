/*
 * Page_init creates the user and checks website access before Page_Load runs. Page_Load then
 * passes every public field by reference, along with the two controls, to GARTATRO.WS.Wizard.Load,
 * which fills them for the markup to render.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GARTATRO;
using GARTATRO.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GARTATRO.WS;

public partial class Wizard : NoViewStatePage
{
    public string ServerName;
    public string DNSDomainName;
    public string NetbiosName;
    public bool IsDomain;
    public string Currentuser;
    public DataTable TsysInitialNetworkInterfaces;
    public List<FirstrunCredential> Credentials = new List<FirstrunCredential>();

    public bool is64bit;
    protected Label lblDomain;
    protected CheckBox ScanDom;

    protected void Page_init(object sender, EventArgs e)
    {
        GARTATRO.User.Create();
        General.CheckWebsiteAccess();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.WS.Wizard.Load(sender, e, ref ServerName, ref DNSDomainName, ref NetbiosName, ref IsDomain, ref Currentuser, lblDomain, ScanDom, ref TsysInitialNetworkInterfaces, ref Credentials, ref is64bit);
    }

    /// <summary>
    /// Any string that bool.TryParse rejects, such as null or "yes", gives an empty string, while
    /// "true" in any letter case gives the checked attribute.
    /// </summary>
    public string ConvertChecked(string s) {
        bool testbool;
        bool.TryParse(s, out testbool);
        return testbool ? "checked='checked'" : "";
    }
}
