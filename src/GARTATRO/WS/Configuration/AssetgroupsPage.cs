/*
 * Renders the asset group configuration as plain grids. Page_Load starts every list as null, and
 * only when the request names an action does it pass AssetgroupsActions.Load to Answer together
 * with the five action names; Load fills whatever lists that action uses through its ref
 * arguments. Show then adds a heading and a grid to Filled for each list that came back non-null,
 * and the group and group-asset grids are bound on every request. The IP location row is kept in a
 * field so Shown can read its columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using GARTATRO.CF;

namespace GARTATRO.WS.Configuration
{
    /// <summary>
    /// configuration/Assetgroups/AssetgroupsActions.aspx: static and dynamic asset groups with their
    /// assets and filters, and the IP locations. An action's lists (AssetgroupsActions.Load fills
    /// them) are shown under its name; the groups are shown always.
    /// </summary>
    public class AssetgroupsPage : ActionsPage
    {
        protected GridView Groups;
        protected GridView GroupAssets;
        protected PlaceHolder Filled;
        protected FileUpload FileText;
        protected DataRow IPLocationShown;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Every list begins null because Show skips nulls; a list gets a section only if the
            // action filled it.
            DataTable filters = null, assetTypes = null, domainRoles = null, oss = null, states = null, scanServers = null,
                customFields = null, iplocations = null, chassiss = null;
            Dictionary<int, string> filterTypes = null, customNames = null;
            DataRow currentFilter = null, currentIPLocation = null;
            bool hasherror = false;
            int count = 0;
            if (!string.IsNullOrEmpty(Request["action"]))
            {
                Answer((s, a) => AssetgroupsActions.Load(ref filters, ref filterTypes, ref currentFilter, ref assetTypes, ref domainRoles,
                    ref oss, ref states, ref scanServers, ref customFields, ref customNames, ref iplocations, ref chassiss,
                    ref currentIPLocation, ref hasherror, ref count), sender, e,
                    "loadfilters", "addFilter", "editFilter", "editiplocation", "loadiplocations");
            }

            Show("Filters", filters);
            Show("Filter types", filterTypes);
            Show("Filter", currentFilter);
            Show("Asset types", assetTypes);
            Show("Domain roles", domainRoles);
            Show("Operating systems", oss);
            Show("States", states);
            Show("Scan servers", scanServers);
            Show("Custom fields", customFields);
            Show("Custom field filters", customNames);
            // For example count 12 with hasherror set gives "IP locations (12), some passwords
            // under another key"; a count of 0 adds no number.
            Show("IP locations" + (count > 0 ? " (" + count + ")" : "") + (hasherror ? ", some passwords under another key" : ""), iplocations);
            Show("Chassis types", chassiss);
            Show("IP location", currentIPLocation);
            // Stays null when no IP location was loaded, which makes Shown return "" for every
            // column.
            IPLocationShown = currentIPLocation;
            Groups.DataSource = DB.ExecuteDataset("SELECT AssetGroupID, AssetGroup, Builtin, Dynamic FROM tblAssetGroups ORDER BY AssetGroup");
            Groups.DataBind();
            // The LEFT JOIN keeps links whose AssetID has no tblAssets row, with AssetName null.
            GroupAssets.DataSource = DB.ExecuteDataset("SELECT l.AssetGroupID, l.AssetID, a.AssetName FROM tblAssetGroupLink l LEFT JOIN tblAssets a ON a.AssetID = l.AssetID ORDER BY l.AssetGroupID, l.AssetID");
            GroupAssets.DataBind();
        }

        /// <summary>A column of the IP location that "editiplocation" shows, for its form; "" when none is shown.</summary>
        protected string Shown(string column)
        {
            // An unknown column name makes the DataRow indexer throw.
            return IPLocationShown == null ? "" : IPLocationShown[column].ToString();
        }

        private void Show(string title, object data)
        {
            if (data == null)
            {
                return;
            }

            // A lone DataRow cannot be bound, so it is copied into an empty clone of its table's
            // schema, giving a one-row table.
            var row = data as DataRow;
            if (row != null)
            {
                var table = row.Table.Clone();
                table.ImportRow(row);
                data = table;
            }

            Filled.Controls.Add(new HtmlGenericControl("h2") { InnerText = title });
            // A dictionary becomes a list of pairs so the grid shows Key and Value columns; the
            // cast assumes Dictionary<int, string>, the only dictionary type passed here. View
            // state is off because the grids are rebuilt on each request.
            var grid = new GridView { DataSource = data is IDictionary ? new List<KeyValuePair<int, string>>((Dictionary<int, string>)data) : data, EnableViewState = false };
            Filled.Controls.Add(grid);
            grid.DataBind();
        }
    }
}
