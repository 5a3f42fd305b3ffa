/*
 * Code-behind whose loading is handed to GARTATRO.CF.ScanningTargets.Load, which fills the public
 * fields by reference for the markup to read; the helpers turn text flags into HTML attribute
 * strings.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class Scanning_ScanningMethods_ScanningTargets : System.Web.UI.Page
{
    public string Scanserver = null;
    public DataTable Targets = null;
    public int enabled;
    public int type = 0;
    public string target = null;
    public string description = null;
    public int selected;
    public int page;
    public int amount;

    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.CF.ScanningTargets.Load(sender, e, ref Scanserver, ref Targets, ref enabled, ref type, ref target, ref description, ref selected, ref page, ref amount);
    }

    /// <summary>
    /// Yields checked='checked' only when s parses as true, so "True" checks the box and "yes" or
    /// null does not.
    /// </summary>
    public string ConvertChecked(string s)
    {
        if (ConvertBoolean(s))
        {
            return "checked='checked'";
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// Inverse of ConvertChecked: null or unparseable input disables the control.
    /// </summary>
    public string ConvertDisabled(string s)
    {
        if (!ConvertBoolean(s))
        {
            return "disabled='disabled'";
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// Boolean.Parse throws on null or on text other than true/false, and every such failure is
    /// mapped to false.
    /// </summary>
    public Boolean ConvertBoolean(string s)
    {
        try
        {
            return Boolean.Parse(s);
        }
        catch
        {
            return false;
        }
    }
    /// <summary>
    /// Field initializer, so the cache is read each time the page object is constructed.
    /// </summary>
    public GARTATRO.License LsLicense = (GARTATRO.License)GARTATRO.Controllers.CacheController.GetFromCache(GARTATRO.Enums.CacheItem.License);
}
