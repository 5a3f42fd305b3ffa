/*
 * Prepares the deployment schedules and configurations page: it lowercases the action, lets
 * DeploymentSchedules.Load fill every table, row and value through ref arguments, and sets
 * ShowPage for the markup; H encodes values for HTML.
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
    /// The deployment schedules and configurations page, as DeploymentSchedules.Load fills it or
    /// answers an action.
    /// </summary>
    public class DeploymentSchedulesPage : Page
    {
        private static readonly HashSet<string> Views = new HashSet<string> { "loadschedules", "editschedule", "loadconfigs", "addconfig", "editconfig", "showlastexecuted" };

        protected DataTable Schedules, Configs, Packages, AssetGroups, Reports, Assets, SelectedAsset, ScanningServers;
        protected DataRow CurrentSchedule, CurrentConfig, Settings;
        protected Dictionary<int, List<string>> SelectedAssets;
        protected Dictionary<string, DateTime> Executions, Execution;
        protected int LicensedAssets;
        protected string Action;
        protected bool ShowPage;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Lowercased so the Views lookup ignores case; null when no action is given.
            Action = Request["action"] == null ? null : Request["action"].ToLower();
            DeploymentSchedules.Load(ref Schedules, ref Configs, ref CurrentSchedule, ref CurrentConfig, ref Packages, ref AssetGroups,
                ref Reports, ref Assets, ref SelectedAsset, ref SelectedAssets, ref Settings, ref Executions, ref Execution,
                ref ScanningServers, ref LicensedAssets);
            // False on postbacks and for any action outside Views.
            ShowPage = !IsPostBack && (Action == null || Views.Contains(Action));
        }

        protected static string H(object value)
        {
            // A null value becomes an empty string before encoding.
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
