/*
 * Code-behind for an asset page: typed accessors over the current context and master page, plus
 * public fields that start empty, zero or unset and hold the page's data.
 */
using System.Data;
using System.Data.OleDb;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Globalization;
using GARTATRO;

/// <summary>
/// IReadOnlySessionState gives the page read access to session state without taking the session
/// write lock.
/// </summary>
public class asset : GARTATRO.NoViewStatePage, IReadOnlySessionState, IRequiresSessionState
{
	/// <summary>
	/// These properties hide the base members with new and cast the context objects to the
	/// generated types; a mismatch throws InvalidCastException on access.
	/// </summary>
	protected new System.Web.Profile.DefaultProfile Profile
	{
		get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
	}
	protected new ASP.global_asax ApplicationInstance
	{
		get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
	}
	public new ASP.asset_master Master
	{
		get { return ((ASP.asset_master)(base.Master)); }
	}
	public bool AssetDashboard = false;
	/// <summary>
	/// Each table is created empty, so code reading it sees zero rows rather than null.
	/// </summary>
	public DataTable DsEvents = new DataTable();
	public DataTable DsEvents1comp = new DataTable();
	public DataTable DsGroups = new DataTable();
	public DataTable DsHyperVGuest = new DataTable();
	public DataTable DsMacPartition = new DataTable();
	public DataTable DsSSHvolumes = new DataTable();
	public DataTable DsWhichHyperVHost = new DataTable();
	public DataTable DsWhichVmwareHost = new DataTable();
	public DataTable DsWarranty = new DataTable();
	public DataTable DsUps = new DataTable();
	public DataTable DsAntivirus = new DataTable();
	public DataTable DsAntivirusSoftware = new DataTable();
	public int Tel = 0;
	/// <summary>
	/// Left as the enum's default value, NumberStyles.None, until assigned.
	/// </summary>
	public NumberStyles numberStyle;
	public string featureGatingQuerystring;
	public GARTATRO.License License;
}
