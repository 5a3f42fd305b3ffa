using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using GARTATRO.CF;
using GARTATRO.Models;
using GARTATRO.Models.AWS;
using GARTATRO.Models.Azure;

namespace GARTATRO.WS
{
    /// <summary>
    /// Scanning/ScanningMethods/ScanningServerActions.aspx: runs the scanning configuration action that the
    /// request names (the handlers write their own answers) and shows what ScanningServerActions.Load filled
    /// for the add and edit forms of a scanning server's targets.
    /// </summary>
    public class ScanningServerActionsPage : Page
    {
        protected DataTable AssetTypes, AssetGroups, Reports, OUFilters, SiteFilters;
        protected DataRow CurrentInformation, CurrentDomainController;
        protected List<AwsRegion> AwsRegions;
        protected bool ServerHasO365Target, ServerHasIntuneTarget, ServerHasAllAwsRegions;
        protected AzureFilter ResourceGroupFilter;
        protected ScanServer ScanServer;

        protected void Page_Load(object sender, EventArgs e)
        {
            ScanningServerActions.Load(ref AssetTypes, ref AssetGroups, ref Reports, ref CurrentInformation, ref OUFilters, ref SiteFilters,
                ref CurrentDomainController, ref AwsRegions, ref ServerHasO365Target, ref ServerHasIntuneTarget, ref ServerHasAllAwsRegions,
                ref ResourceGroupFilter, ref ScanServer);
        }

        /// <summary>True when the action filled a form's data (the other actions answer with their own JSON or text).</summary>
        protected bool ShowForm
        {
            get { return AssetTypes != null || AssetGroups != null || Reports != null || CurrentInformation != null || CurrentDomainController != null; }
        }

        /// <summary>True on an edit: the form's fields then carry the names the edits read, filled with the target's values.</summary>
        protected bool Edit
        {
            get { return Request["action"] == "actEditScanTarget"; }
        }

        /// <summary>The edited target's value of this column (a time as H:mm), or the add form's default.</summary>
        protected string V(string column, string otherwise)
        {
            if (CurrentInformation == null || !CurrentInformation.Table.Columns.Contains(column) || CurrentInformation[column] == DBNull.Value)
                return otherwise;
            object value = CurrentInformation[column];
            return H(value is DateTime ? ((DateTime)value).ToString("H:mm") : value);
        }

        /// <summary>The checked attribute where the edited target's flag is set, or where the add form ticks it.</summary>
        protected string Checked(string column, bool otherwise)
        {
            string value = V(column, otherwise ? "1" : "0");
            return value == "1" || value == "True" ? "checked=\"checked\"" : "";
        }

        /// <summary>The selected attribute on the option holding the edited target's value of this column.</summary>
        protected string Selected(string column, object value)
        {
            return V(column, null) == H(value) ? "selected=\"selected\"" : "";
        }

        /// <summary>The rows' values of this column joined by '$', as the domain's add and edit read their OUs and sites.</summary>
        protected static string Joined(DataTable rows, string column)
        {
            var values = new List<string>();
            if (rows != null)
                foreach (DataRow r in rows.Rows)
                    values.Add(Convert.ToString(r[column]));
            return H(string.Join("$", values));
        }

        protected static string H(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
