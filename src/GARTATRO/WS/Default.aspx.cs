/*
 * Builds a widget dashboard tab. Load takes the tab id from the query string or the first listed
 * tab, then checks that the tab exists and belongs to the user's page unless it is global. If a
 * postback picks a different template, SaveTemplate reflows the stored widget positions and saves
 * the template; this has to happen first because BuildTemplate reads both back from the database.
 * BuildWidgetsList then fills the widget picker, and BuildTemplate creates the column divs and
 * puts each widget box made by GetDiv into its column. Widgets that are not preloaded get a
 * spinner, and BuildTemplate writes jQuery calls into loadertext so the page fetches their content
 * later.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GARTATRO.WS
{
    public static class Default
    {
        public static void Load(object sender, EventArgs e, ref int tabID, ref int templateID, out int numberOfWidgets,
            ref string loadertext, ref DataTable dsTabs, RadioButtonList template, HtmlGenericControl pageHeader,
            HtmlGenericControl mainWidgets, DataList listDiv, ref bool isGlobal)
        {
            Page p = ((Page)(HttpContext.Current.Handler));
            HttpContext context = HttpContext.Current;
            // A tabID in the query string overrides the incoming value; Convert.ToInt32 throws on
            // text that is not a number.
            if (context.Request.QueryString["tabID"] != null)
                tabID = Convert.ToInt32(context.Request.QueryString["tabID"]);
            // When no tab was chosen, the first row of dsTabs is used; with no rows the id stays 0
            // and the existence check below throws.
            if (tabID == 0 && dsTabs.Rows.Count > 0)
                tabID = Convert.ToInt32(dsTabs.Rows[0]["tabid"]);

            // An empty GlobalTabs result counts as not global. Otherwise the same query runs again
            // and its text is parsed as a Boolean, so any value other than true or false throws.
            if (DB.ExecuteScalar("select GlobalTabs from TsysWebTabs where TabID = @tabid", true, DB.NewDBParameter("@tabid", tabID)).ToString().Equals(""))
            {
                isGlobal = false;
            }
            else
            {
                isGlobal = Boolean.Parse(DB.ExecuteScalar("select GlobalTabs from TsysWebTabs where TabID = @tabid", true, DB.NewDBParameter("@tabid", tabID)).ToString());
            }

            DataTable dtTest = DB.ExecuteDataset("select templateID,PageID from TsysWebTabs where tabid = @p1", true, DB.NewDBParameter("@p1", tabID));
            if (dtTest.Rows.Count == 0)
                throw new Exception("The tab you requested does not exist.");

            // A tab from another page is only shown when it is global; otherwise the attempt is
            // logged and the user is sent back to Default.aspx.
            if ((int)dtTest.Rows[0]["PageID"] != User.Current().PageID && !isGlobal)
            {
                ErrorLogging.LogToFile(new Exception("This user is not allowed to see this tab (" + tabID + ")."), "");
                context.Response.Redirect(General.PathPrefix() + "Default.aspx");
            }

            if (dtTest.Rows.Count > 0)
                templateID = (int)dtTest.Rows[0]["templateID"];

            // On the first request the radio list shows the stored template. On a postback a
            // different selection takes over, and the widgets are moved before the page is built.
            if (!p.IsPostBack)
            {
                template.SelectedValue = templateID.ToString();
            }
            else if (template.SelectedValue != templateID.ToString())
            {
                // templateID is a ref parameter, so the caller also sees the newly chosen
                // template.
                templateID = Convert.ToInt32(template.SelectedValue);
                //move the widgets to their new place
                SaveTemplate(tabID, templateID);
                //empty the header so it has no templateWidthHack div's in it anymore.
                pageHeader.Style.Clear();
            }
            // IsAgent decides which widget catalogue is offered; see BuildWidgetsList.
            BuildWidgetsList(listDiv, User.Current().IsAgent());
            BuildTemplate(tabID, p, out numberOfWidgets, mainWidgets, ref loadertext);
            Tracker.SetValue("Inno Setup CodeFile: DE", "1");
        }

        /// <summary>
        /// Adjusts the widget table to match the current template
        /// </summary>
        private static void SaveTemplate(int tabID, int templateID)
        {
            // currentColumn starts at 0 and is post-incremented, so the first widget lands in
            // column 1 of row 1.
            int currentColumn, maxcolumns, currentRow;
            string sTabid = tabID.ToString();
            string sTemplateid = templateID.ToString();

            currentRow = 1;
            currentColumn = 0;
            DataTable dtControls = DB.ExecuteDataset(@"SELECT * FROM tsysWebTabControls WHERE TabID=@tid ORDER BY RowID,ColumnID",
                DB.NewDBParameter("@tid", tabID));

            // Maps the template to its column count: 1 gives one column, 2 to 4 give two, 5 to 7
            // give three and 8 gives four. Any other id throws before any row is changed.
            switch (templateID)
            {
                case 1:
                    maxcolumns = 1;
                    break;
                case 2:
                case 3:
                case 4:
                    maxcolumns = 2;
                    break;
                case 5:
                case 6:
                case 7:
                    maxcolumns = 3;
                    break;
                case 8:
                    maxcolumns = 4;
                    break;
                default:
                    throw new Exception("This template id doesn't exist");
            }
            // Widgets are refilled in their old reading order, left to right and then row by row.
            // For example, with 3 columns and 5 widgets the positions become (1,1) (2,1) (3,1)
            // (1,2) (2,2); on the fourth widget 3 >= 3 wraps the column to 1 and moves to row 2.
            foreach (DataRow dr in dtControls.Rows)
            {
                if (currentColumn++ >= maxcolumns)
                {
                    currentColumn = 1;
                    currentRow++;
                }
                DB.ExecuteNonQuery(@"UPDATE tsysWebTabControls SET ColumnID=@ColumnID, RowID=@RowID WHERE TabControlID=@TabControlID",
                    DB.NewDBParameter("@TabControlID", (int)dr["TabControlID"]),
                    DB.NewDBParameter("@ColumnID", currentColumn),
                    DB.NewDBParameter("@RowID", currentRow)
                );
            }
            // The template is saved only after every widget has been moved, so a failure while
            // moving widgets leaves the tab on its old template.
            DB.ExecuteNonQuery("update tsysWebTabs set templateID=@templateid where tabid=@tabid",
                DB.NewDBParameter("@templateid", sTemplateid),
                DB.NewDBParameter("@tabid", sTabid)
            );
        }

        private static void BuildTemplate(int tabID, Page p, out int numberOfWidgets, HtmlGenericControl mainWidgets, ref string loadertext)
        {
            HtmlGenericControl div, div2, div3, div4;
            Control ctrl;
            bool boolDivAdded;
            DataTable dsControl, dsColumns;

            DataTable dsCurrentTab = DB.ExecuteDataset("select * from tsysWebTabs where TabID=@p1", true, DB.NewDBParameter("@p1", tabID));

            // The page title is the tab's name followed by a fixed suffix.
            p.Header.Title = dsCurrentTab.Rows[0]["tabname"] + " - Ralvorix";

            int templateid = Convert.ToInt32(dsCurrentTab.Rows[0]["templateID"]);

            // For non-agents, controls with ids 32 to 45 are left out of the query. Rows keep
            // RowID and ColumnID order so that widgets stack top to bottom within each column.
            dsColumns = DB.ExecuteDataset("select * from TsysWebTabControls where tabID=@p1 " + (User.Current().IsAgent() ? "" : "AND ControlID NOT BETWEEN 32 AND 45 ") + "order by RowID,columnID", true, DB.NewDBParameter("@p1", tabID));
            // numberOfWidgets counts query rows, including any that GetDiv later fails to build.
            numberOfWidgets = dsColumns.Rows.Count;

            //create the dynamic divs
            div = new HtmlGenericControl("div");
            // xml:lang holds the column number (1 to 4) for each column div. All four divs are
            // created, but only as many as the template uses are added to the page.
            div.ID = "column1";
            div.Attributes.Add("class", "column");
            div.Attributes.Add("xml:lang", "1");

            div2 = new HtmlGenericControl("div");
            div2.ID = "column2";
            div2.Attributes.Add("class", "column");
            div2.Attributes.Add("xml:lang", "2");

            div3 = new HtmlGenericControl("div");
            div3.ID = "column3";
            div3.Attributes.Add("class", "column");
            div3.Attributes.Add("xml:lang", "3");

            div4 = new HtmlGenericControl("div");
            div4.ID = "column4";
            div4.Attributes.Add("class", "column");
            div4.Attributes.Add("xml:lang", "4");

            // Column widths per template, in percent: 1 gives 100; 2 gives 50/50; 3 gives 25/75; 4
            // gives 75/25; 5 gives 33/34/33; 6 gives 25/50/25; 7 gives 50/25/25; 8 gives four
            // columns of 25. The last column in each multi-column template also carries a starred
            // width property.
            if (templateid.Equals(1))
            {
                div.Attributes.Add("style", "width:100%;float:left");
                mainWidgets.Controls.Add(div);
            }
            else if (templateid.Equals(2))
            {
                div.Attributes.Add("style", "width:50%;float:left");
                div2.Attributes.Add("style", "width:50%;float:left;*width:48%;");

                mainWidgets.Controls.Add(div);
                mainWidgets.Controls.Add(div2);
            }
            else if (templateid.Equals(3))
            {
                div.Attributes.Add("style", "width:25%;float:left");
                div2.Attributes.Add("style", "width:75%;float:left");

                mainWidgets.Controls.Add(div);
                mainWidgets.Controls.Add(div2);
            }
            else if (templateid.Equals(4))
            {
                div.Attributes.Add("style", "width:75%;float:left");
                div2.Attributes.Add("style", "width:25%;float:left;*width:23%;");

                mainWidgets.Controls.Add(div);
                mainWidgets.Controls.Add(div2);
            }
            else if (templateid.Equals(5))
            {
                div.Attributes.Add("style", "width:33%;float:left");
                div2.Attributes.Add("style", "width:34%;float:left");
                div3.Attributes.Add("style", "width:33%;float:left;*width:23%;");

                mainWidgets.Controls.Add(div);
                mainWidgets.Controls.Add(div2);
                mainWidgets.Controls.Add(div3);
            }
            else if (templateid.Equals(6))
            {
                div.Attributes.Add("style", "width:25%;float:left");
                div2.Attributes.Add("style", "width:50%;float:left");
                div3.Attributes.Add("style", "width:25%;float:left;*width:23%;");

                mainWidgets.Controls.Add(div);
                mainWidgets.Controls.Add(div2);
                mainWidgets.Controls.Add(div3);
            }
            else if (templateid == 7)
            {
                div.Attributes.Add("style", "width:50%;float:left");
                div2.Attributes.Add("style", "width:25%;float:left");
                div3.Attributes.Add("style", "width:25%;float:left;*width:23%;");

                mainWidgets.Controls.Add(div);
                mainWidgets.Controls.Add(div2);
                mainWidgets.Controls.Add(div3);
            }
            else if (templateid == 8)
            {
                div.Attributes.Add("style", "width:25%;float:left");
                div2.Attributes.Add("style", "width:25%;float:left");
                div3.Attributes.Add("style", "width:25%;float:left");
                div4.Attributes.Add("style", "width:25%;float:left;*width:23%;");

                mainWidgets.Controls.Add(div);
                mainWidgets.Controls.Add(div2);
                mainWidgets.Controls.Add(div3);
                mainWidgets.Controls.Add(div4);
            }
            if (dsColumns.Rows.Count > 0)
            {
                // The script is reset only when the tab has widgets; with none, loadertext keeps
                // the value the caller passed in.
                loadertext = "";
                foreach (DataRow dr in dsColumns.Rows)
                {
                    boolDivAdded = false;
                    // GetDiv returns null when the control row is missing or building the box
                    // fails, and such a widget is skipped in every column branch.
                    ctrl = GetDiv(dr["TabControlID"].ToString(), Convert.ToInt32(dr["ControlID"]), dr["RowID"].ToString());

                    //add to the correct column
                    if (dr["columnID"].Equals(1))
                    {
                        if (ctrl != null)
                        {
                            div.Controls.Add(ctrl);
                            boolDivAdded = true;
                        }
                    }
                    else if (dr["columnID"].Equals(2))
                    {
                        if (ctrl != null)
                        {
                            div2.Controls.Add(ctrl);
                            boolDivAdded = true;
                        }
                    }
                    else if (dr["columnID"].Equals(3))
                    {
                        if (ctrl != null)
                        {
                            div3.Controls.Add(ctrl);
                            boolDivAdded = true;
                        }
                    }
                    else if (dr["columnID"].Equals(4))
                    {
                        if (ctrl != null)
                        {
                            div4.Controls.Add(ctrl);
                            boolDivAdded = true;
                        }
                    }

                    // The control row is read again here to decide whether a client-side load is
                    // needed, since GetDiv does not return its data.
                    if (boolDivAdded)
                    {
                        dsControl = DB.ExecuteDataset("select * from TsysWebControls where ControlID=@p1", true, DB.NewDBParameter("@p1", dr["ControlID"].ToString()));
                        // Internet Explorer below version 11 never gets server-side preloading;
                        // the change is made only in the in-memory row, not in the database.
                        if (HttpContext.Current.Request.Browser.Browser == "IE" && HttpContext.Current.Request.Browser.MajorVersion < 11)
                        {
                            dsControl.Rows[0]["Preload"] = false;
                        }

                        if (dsControl.Rows.Count > 0 && !(bool)dsControl.Rows[0]["Preload"])
                        {
                            // For each widget that is not preloaded, the script sends a GET to the
                            // widget's Path with its TabControlID. It then swaps the spinner in
                            // #drbox plus that id for the response and calls WidgetLoaded with the
                            // id.
                            loadertext += "$.get('" + Strings.StripLeftSlash(dsControl.Rows[0]["Path"].ToString()) +
                              "', { TabControlID : " + dr["TabControlID"] + "}, function(data) {\r\n";

                            loadertext += "$('#drbox" + dr["TabControlID"] +
                              "').html('');\r\n";

                            loadertext += "$('#drbox" + dr["TabControlID"] +
                              "').append(data);\r\n";

                            loadertext += "WidgetLoaded(" + dr["TabControlID"] +
                              ");\r\n";

                            // If the request fails, the widget box shows the server's response
                            // text in place of the spinner.
                            loadertext += "}).fail(function (xhr, status, error) {" +
                              "$('#drbox" + dr["TabControlID"] +
                              "').html(xhr.responseText);});;\r\n";
                        }
                    }
                }
            }
        }

        private static Control GetDiv(string tabControlID, int controlID, string row)
        {
            DataTable dt;
            string ctrlName = "";

            // Looks up the widget's definition: name, icon, path and the CanEdit and Preload
            // flags.
            dt = DB.ExecuteDataset("select * from TsysWebControls where ControlID=@p1", true, DB.NewDBParameter("@p1", controlID));
            if (HttpContext.Current.Request.Browser.Browser == "IE" && HttpContext.Current.Request.Browser.MajorVersion < 11)
            {
                dt.Rows[0]["Preload"] = false;
            }
            HtmlGenericControl div, div5, div2;
            StringWriter sw;
            if (dt.Rows.Count > 0)
            {
                try
                {
                    ctrlName = dt.Rows[0]["ControlName"].ToString().Trim();
                    //create parent div
                    div = new HtmlGenericControl("div");
                    // The dragbox drbox classes mark the widget box; xml:lang carries the
                    // TabControlID and lang carries the row.
                    div.Attributes.Add("class", "dragbox drbox");
                    div.Attributes.Add("xml:lang", tabControlID);
                    div.Attributes.Add("lang", row);
                    //create the titlebar div
                    div2 = new HtmlGenericControl("div");
                    div2.Attributes.Add("class", "box_top");
                    div2.Attributes.Add("style", "padding-left:4px;");
                    // Editable widgets get an extra edit icon in the title bar. Both variants
                    // carry the icon, the HTML-encoded name and the delete and move icons.
                    if ((bool)dt.Rows[0]["CanEdit"])
                    {
                        div2.InnerHtml = " <div><img id='WIcon" + tabControlID + "' src='" + Strings.StripLeftSlash(dt.Rows[0]["Icon"].ToString())
                                     + "' style='margin-bottom:-4px;' height='16' width='16'/></div><span id='WTitle" + tabControlID + "'> "
                                     + System.Web.HttpUtility.HtmlEncode(ctrlName) + " </span><img class='DeleteWidget' src='images/close.png' height='16' width='16' title='Delete'/>"
                                     + "<img class='arrow-4' src='images/move.png'  title='Move' height='16' width='16' /><img class='editb' src='images/edit.png' title='Edit' "
                                     + "height='16' width='16'/>";
                    }
                    else
                    {
                        div2.InnerHtml = " <div><img id='WIcon" + tabControlID + "' src='" + Strings.StripLeftSlash(dt.Rows[0]["Icon"].ToString())
                                     + "' style='margin-bottom:-4px;' height='16' width='16'/></div><span id='WTitle" + tabControlID + "'> "
                                     + System.Web.HttpUtility.HtmlEncode(ctrlName) + " </span><img class='DeleteWidget' src='images/close.png' height='16' width='16' title='Delete'/>"
                                     + "<img class='arrow-4' src='images/move.png'  title='Move' height='16' width='16'/>";
                    }
                    div.Controls.Add(div2);
                    //create the main div
                    div5 = new HtmlGenericControl("div");
                    // The id drbox plus TabControlID is the selector that the loader script in
                    // BuildTemplate fills.
                    div5.Attributes.Add("class", "box_main");
                    div5.Attributes.Add("id", "drbox" + tabControlID);
                    if ((bool)dt.Rows[0]["Preload"])
                    {
                        try
                        {
                           sw = new StringWriter();
                           // Server.Execute renders the widget page within this request, passing
                           // its TabControlID, and captures the output as the box's HTML.
                           HttpContext.Current.Server.Execute(Strings.StripLeftSlash(dt.Rows[0]["Path"].ToString()) + "?TabControlID=" + tabControlID, sw, true);
                           div5.InnerHtml = sw.ToString();
                           sw.Dispose();
                        }
                        catch (Exception ex)
                        {
                           // A widget that fails while rendering shows its error message in its
                           // box instead of breaking the whole page.
                           div5.InnerHtml = "ERROR: " + ex.Message;
                        }
                    }
                    else
                    {
                        // This loading image stays until the client-side request built in
                        // BuildTemplate replaces it.
                        div5.InnerHtml = "<div style='text-align:center'><img src='" + General.PathPrefix() + "images/loading.gif' width='32' heigth='32'/></div>";
                    }
                    div.Controls.Add(div5);
                    return div;
                }
                catch
                {
                   // Any other failure while building the box drops the widget, and BuildTemplate
                   // then skips it.
                   return null;
                }
            }
            return null;
        }

        private static void BuildWidgetsList(DataList listDiv, Boolean helpdesk)
        {
            HttpContext context = HttpContext.Current;
            // The catalogue depends on the user type and on the disablehelpdesk setting. For
            // agents, all controls are listed when the helpdesk is enabled; otherwise only ids up
            // to 31, id 34 and ids above 999 are listed. For others, "3" plus "1" or "2" makes the
            // bound 31 when the helpdesk is disabled and 32 when it is enabled, together with ids
            // above 999.
            DataTable dtControls = DB.ExecuteDataset("select * from TsysWebControls" +
                (helpdesk ?
                    (!(bool)((DataTable)context.Application["hdsetup"]).Rows[0]["disablehelpdesk"] ? "" : " WHERE ControlID < 31 OR ControlID > 999 OR ControlID = 31 OR ControlID = 34") :
                    " WHERE ControlID < 3" + (((bool)((DataTable)context.Application["hdsetup"]).Rows[0]["disablehelpdesk"]) ? "1" : "2") + " OR ControlID > 999") + " order by ControlName", true);
            foreach (DataRow dr in dtControls.Rows)
            {
                // The icon path loses its leading slash and the name is HTML-encoded before
                // binding, because the DataList template shows these values as they are.
                dr["icon"] = (Strings.StripLeftSlash(dr["icon"].ToString()));
                dr["ControlName"] = HttpUtility.HtmlEncode(dr["ControlName"].ToString());
            }
            listDiv.DataSource = dtControls;
            listDiv.DataBind();
        } //end buildwidgetslist
    }
}
