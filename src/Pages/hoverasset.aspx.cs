/*
 * Loads the data for an asset hover view: after a website access check, one shared handler fills
 * the public fields below and several page controls by reference, and no other logic runs here.
 */
using System;
using GARTATRO;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.Management;

public partial class hoverasset : NoViewStatePage, IReadOnlySessionState
{
    /// <summary>
    /// These tables and lastnote start non-null, while dsAssetRelations, ev, License and
    /// FeatureGatingQuerystring stay null until the handler assigns them.
    /// </summary>
    public DataTable ItemData = new DataTable();
    public DataTable lastlogon = new DataTable();
    public string lastnote = "";
    public DataTable subscribers = new DataTable();
    public int children;
    public GARTATRO.Enums.HoverType type;
    public int assetid;
    public DataTable dsAssetRelations;
    public int tasks;
    public int notes;
    public int agentnotes;
    public int oids;
    public string[] metroimgs;
    public int subtype;
    public int comments;
    public int docs;
    public int deploym;
    public bool showpriority;
    public bool inlocation;
    public GARTATRO.Models.Event ev;
    public GARTATRO.License License;
    public string FeatureGatingQuerystring;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs before the handler, so the access check comes before any data is loaded.
        GARTATRO.User.Current().CheckUserWebsiteAccess();

        // The shared handler fills every field and control through ref; keep the argument order
        // matching its signature.
        GARTATRO.WS.HoverAsset.Load(sender, e, ref ItemData, ref ev, ref children, ref type, ref lastlogon, ref assetid, ref dsAssetRelations, ref tasks, ref notes, ref agentnotes, ref metroimgs, ref lastnote, ref subscribers, ref subtype, 
            ref assetrelationsdiv, ref userrelationsdiv, ref relationsrepeateruser, ref comments, ref docs, ref deploym, ref showpriority, ref inlocation, ref oids, ref License, ref FeatureGatingQuerystring);
    }


}
