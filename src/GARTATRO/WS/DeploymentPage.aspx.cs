/*
 * Prepares the deployment page: it lowercases the action, redirects a bare packageID link to the
 * getsteps action, lets DeploymentActions.Load fill every table and value through ref arguments,
 * and sets ShowPage for the markup. H and U encode values for HTML and for URLs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;

namespace GARTATRO.WS
{
    /// <summary>
    /// The deployment page (deployment/default.aspx): packages, their steps and the scanning
    /// servers' logs, as DeploymentActions.Load fills them or answers an action.
    /// </summary>
    public class DeploymentPage : Page
    {
        private static readonly HashSet<string> Views = new HashSet<string> { "loadpackages", "editpackage", "getsteps", "addstep", "editstep" };

        protected DataTable StepTypes, Packages, Steps, StepConditions, ConditionTypes, Software, Servers;
        protected DataRow CurrentStep, CurrentPackage;
        protected Dictionary<int, DataTable> ConditionNames;
        protected int LicensedAssets;
        protected List<string> Oss;
        protected string Action;
        protected bool ShowPage;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Lowercased so Views matches any case of the action.
            Action = Request["action"] == null ? null : Request["action"].ToLower();
            // The reports link a package here by its packageID.
            if (Action == null && Request["packageID"] != null)
            {
                // The second argument ends the request, so Load never runs for this link; the id
                // is URL-encoded into the new query string.
                Response.Redirect("default.aspx?action=getsteps&id=" + HttpUtility.UrlEncode(Request["packageID"]), true);
            }
            DeploymentActions.Load(ref StepTypes, ref Packages, ref Steps, ref StepConditions, ref CurrentStep, ref CurrentPackage,
                ref ConditionTypes, ref ConditionNames, ref Software, ref Servers, ref LicensedAssets, ref Oss);
            // True only on a first request with no action or with one of the Views actions.
            ShowPage = !IsPostBack && (Action == null || Views.Contains(Action));
        }

        protected static string H(object value)
        {
            // Convert.ToString turns null into an empty string, so a null value encodes to "".
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }

        protected static string U(object value)
        {
            return HttpUtility.UrlEncode(Convert.ToString(value));
        }
    }
}
