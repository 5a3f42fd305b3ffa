/*
 * Manages the custom widgets stored in tsysWebControls, choosing an action from the "action"
 * request value in Load. A non-postback request edits, re-icons, deletes or toggles a flag on one
 * row, or fills the caller's icon list for the add form. A postback with addWidget inserts a new
 * row. GetIcons lists the file names in ~/WidgetsCustom/images. Addwidget and SELECTwidgettable
 * accept an icon only when it matches one of those names, and otherwise use widget.png. Only
 * Addwidget and EditWidget write a JSON reply; the other actions reply with nothing, and their
 * exceptions are not caught.
 */
namespace GARTATRO.CF
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using GARTATRO.WS.Exclude;
    using GARTATRO.Exceptions;
    using GARTATRO.Controllers;

    public static class WidgetActions
    {
        /// <summary>
        /// The icons list passed by the caller is appended to by GetIcons, either directly for the
        /// add form or through Addwidget on postback. An unknown action does nothing.
        /// </summary>
        public static void Load(ref List<string> icons)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            if (!page.IsPostBack)
            {
                switch (context.Request["action"])
                {
                    case "widgettable":
                        EditWidget();
                        break;

                    case "SELECTwidgettable":
                        SELECTwidgettable();
                        break;

                    case "delwidgets":
                        Delwidgets();
                        break;

                    case "CHKwidgettable":
                        CHKwidgettable();
                        break;

                    case "addWidget":
                        GetIcons(ref icons);
                        break;
                }
            }
            else if (context.Request["action"] == "addWidget")
            {
                Addwidget(ref icons);
            }
        }

        /// <summary>
        /// If a Canedit value is present, the CanEdit column is updated. Otherwise NoHelpdesk is
        /// updated, and it must then be present, or int.Parse throws. Neither path catches
        /// exceptions.
        /// </summary>
        private static void CHKwidgettable()
        {
            HttpContext context = HttpContext.Current;
            int ID;
            if (context.Request["Canedit"] != null)
            {
                int canedit = int.Parse(context.Request["Canedit"]);
                ID = int.Parse(context.Request["rid"]);
                // The old flag and the control name are read before the update, so the audit entry
                // can name the row and show the state before and after. A non-zero new value
                // counts as true.
                bool CboriginalValue = (bool)DB.ExecuteScalar("Select CanEdit from tsyswebcontrols where controlID = @controlid", DB.NewDBParameter("@controlid", ID));
                string controlname = (string)DB.ExecuteScalar("Select controlname from tsyswebcontrols where controlID = @controlid", DB.NewDBParameter("@controlid", ID));
                DB.ExecuteNonQuery("UPDATE tsyswebcontrols SET CanEdit=@CanEdit WHERE controlID=@controlID", new[]
                                                                          	{
                                                                                DB.NewDBParameter("@controlID", ID),
                                                                          		DB.NewDBParameter("@CanEdit", canedit), 
                                                                          	});

                LoggingController.InsertLogItem(1, "Altered 'Can edit' checkbox in Web widgets table, row '" + controlname + "'. (Web widgets)", CboriginalValue, Convert.ToBoolean(canedit), User.Current(), "checkbox");

            }
            else
            {
                int NoHelpdesk = int.Parse(context.Request["NoHelpdesk"]);
                ID = int.Parse(context.Request["rid"]);
                bool CboriginalValue = (bool)DB.ExecuteScalar("Select NoHelpdesk from tsyswebcontrols where controlID = @controlid", DB.NewDBParameter("@controlid", ID));
                string controlname = (string)DB.ExecuteScalar("Select controlname from tsyswebcontrols where controlID = @controlid", DB.NewDBParameter("@controlid", ID));
                DB.ExecuteNonQuery("UPDATE tsyswebcontrols SET NoHelpdesk=@NoHelpdesk WHERE controlID=@controlID", new[]
                                                                          	{
                                                                          		DB.NewDBParameter("@controlID", ID),
                                                                          		DB.NewDBParameter("@NoHelpdesk", NoHelpdesk),
                                                                          	});
                LoggingController.InsertLogItem(1, "Altered 'Not shown in helpdesk' checkbox in Web widgets table, row '" + controlname + "'. (Web widgets)", CboriginalValue, Convert.ToBoolean(NoHelpdesk), User.Current(), "checkbox");

            }
        }

        /// <summary>
        /// The control name is read before the delete because the row is gone afterwards. The
        /// deletion is logged with level 3.
        /// </summary>
        private static void Delwidgets()
        {
            int ID = int.Parse(HttpContext.Current.Request["rid"]);
            string controlname = (string)DB.ExecuteScalar("Select controlname from tsyswebcontrols where controlID=@p1", DB.NewDBParameter("@p1", ID));
            DB.ExecuteNonQuery("DELETE FROM tsyswebcontrols WHERE controlID=@controlID", new[]
                                                                          	{
                                                                          		DB.NewDBParameter("@controlID", ID), 
                                                                          	});

            LoggingController.InsertLogItem(3, "Deleted custom widget: '" + controlname + "'. (Web widgets)", User.Current());
        }

        /// <summary>
        /// Inserts a widget only when controlname and pagename are non-empty and the checksum is
        /// valid for controlname followed by pagename. Otherwise it writes an empty reply without
        /// an error.
        /// </summary>
        private static void Addwidget(ref List<string> icons)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject jsret = new JsReturnObject();
            string controlName = context.Request["controlname"];
            string icon = context.Request["icon"];
            String image = "widget.png";
            string path = context.Request["pagename"];
            string sk = context.Request["chksm"];
            // A checkbox counts as checked only when its posted value is "on", which is stored as
            // 1.
            var Canedit = context.Request["Canedit"] == "on" ? 1 : 0;
            var NoHelpdesk = context.Request["NoHelpdesk"] == "on" ? 1 : 0;
            int id = 0;
            if (controlName != "" && path != "" && General.ValidChecksum(sk, controlName + path))
            {
                try
                {
                    // The new ID is one more than the current maximum, but never less than 1000.
                    // For example, a maximum of 57 gives 1000 and a maximum of 1004 gives 1005.
                    id = (int)DB.ExecuteScalar("SELECT MAX(ControlID) FROM tsysWebControls");
                    id = id + 1;

                    if (id < 1000)
                    {
                        id = 1000;
                    }

                    // The posted icon is kept only if it equals an existing file name. The same
                    // loop builds the select markup for the reply and marks that file as selected.
                    GetIcons(ref icons);
                    string selectlist = "<select  title='icon'>";
                    foreach (string s in icons)
                    {
                        string selected = "";
                        if (s == icon)
                        {
                            selected = "selected='selected'";
                            image = s;
                        }
                        selectlist = selectlist + "<option value='" + s + "' " + selected + " >" + s + "</option>";
                    }
                    selectlist += "</select>";
                    // Path and Icon are stored with the "/WidgetsCustom/" and
                    // "/WidgetsCustom/images/" prefixes, while the reply shows path without its
                    // prefix.
                    DB.ExecuteNonQuery("INSERT INTO tsysWebControls(ControlID,ControlName, Path, Icon, Isdefault,Canedit,NoHelpdesk) VALUES(@ControlID,@ControlName,@Path,@Icon,0,@Canedit,@NoHelpdesk)", new[]
                                                                                              	{
                                                                                              		DB.NewDBParameter("@ControlID", id), 
                                                                                              		DB.NewDBParameter("@ControlName", controlName), 
                                                                                              		DB.NewDBParameter("@Path", "/WidgetsCustom/" + path), 
                                                                                              		DB.NewDBParameter("@Icon", "/WidgetsCustom/images/" + image),
                                                                                                    DB.NewDBParameter("@Canedit", Canedit),
                                                                                                    DB.NewDBParameter("@NoHelpdesk", NoHelpdesk), 
                                                                                              	});
                    string chkcanedit = "<input type='checkbox' title='Canedit' " + (Canedit == 1 ? "checked='checked'" : "") + "/>";
                    string chknohelpdesk = "<input type='checkbox' title='NoHelpdesk' " + (NoHelpdesk == 1 ? "checked='checked'" : "") + "/>";
                    // The reply row has seven cells in this order: icon image, Canedit checkbox,
                    // NoHelpdesk checkbox, encoded name, path, icon select, and ID.
                    string[] addedrows = new[] { "<img src='" + General.PathPrefix() + "WidgetsCustom/images/" + image + "'/>", chkcanedit, chknohelpdesk, HttpUtility.HtmlEncode(controlName), path, selectlist, id.ToString() };
                    jsret.AddedRows.Add(addedrows);
                    LoggingController.InsertLogItem(2, "Added custom widget: '" + controlName + "'. (Web widgets)", User.Current());
                }
                catch (Exception ex)
                {
					if(ex.GetType() != typeof(CustomException))
					{
						ErrorLogging.LogToFile(ex);
					}
                    jsret.Error = true;
                    jsret.Emsg = ex.Message;
                    // On failure the client's originalvalue is returned as the only cell.
                    jsret.AddedRows.Add(new[] { context.Request["originalvalue"] });
                }
            }
            page.Response.Write(jsret.GetJson());
        }

        /// <summary>
        /// Sets the icon of row rid. An icon name that matches no file in the images folder falls
        /// back to widget.png.
        /// </summary>
        private static void SELECTwidgettable()
        {
            HttpContext context = HttpContext.Current;
            int rowid = int.Parse(context.Request["rid"]);
            string icon = context.Request["icon"];
            String image = "widget.png";
            List<String> icons = new List<String>();
            GetIcons(ref icons);
            foreach (String s in icons)
            {
                if (s == icon)
                {
                    image = s;
                    break;
                }
            }

            DB.ExecuteNonQuery("UPDATE tsysWebControls SET Icon=@Icon WHERE ControlID=@ControlID", new[]
                                                                  	{
                                                                  		DB.NewDBParameter("@ControlID", rowid),
                                                                  		DB.NewDBParameter("@Icon", "/WidgetsCustom/images/" + image), 
                                                                  	});
            LoggingController.InsertLogItem(1, "Altered icon of custom widget. (Web widgets)", User.Current());
        }

        /// <summary>
        /// Appends the name of every file directly in ~/WidgetsCustom/images except Thumbs.db. The
        /// list is not cleared first, and subfolders are not searched.
        /// </summary>
        private static void GetIcons(ref List<string> icons)
        {
            DirectoryInfo di = new DirectoryInfo(HttpContext.Current.Server.MapPath("~/WidgetsCustom/images"));
            foreach (FileInfo item in di.GetFiles())
            {
                if (item.Name != "Thumbs.db")
                {
                    icons.Add(item.Name);
                }
            }
        }

        

        /// <summary>
        /// Updates Path and ControlName together. A parameter that is not sent falls back to value,
        /// so a request carrying only value writes that text to both columns. Path again gets the
        /// "/WidgetsCustom/" prefix.
        /// </summary>
        private static void EditWidget()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject jsret = new JsReturnObject();
            try
            {
                string path = context.Request["path"] ?? context.Request["value"];
                string controlname = context.Request["controlname"] ?? context.Request["value"];
                int ID = int.Parse(context.Request["rid"]);
                DB.ExecuteNonQuery("UPDATE tsysWebControls SET Path=@Path, ControlName=@ControlName WHERE ControlID=@ControlID",
					DB.NewDBParameter("@ControlID", ID), 
                    DB.NewDBParameter("@Path", "/WidgetsCustom/" + path), 
                    DB.NewDBParameter("@ControlName", controlname));
                // value is echoed back as the only cell of the reply row.
                jsret.AddedRows.Add(new[] { context.Request["value"] });
                // When controlname is not sent, the audit entry names the widget by originalvalue
                // instead.
                if (context.Request["controlname"] == null)
                {
                    LoggingController.InsertLogItem(1, "Altered custom widget: '" + context.Request["originalvalue"] + "'. (Web widgets)", User.Current());
                }
                else
                {
                    LoggingController.InsertLogItem(1, "Altered custom widget: '" + context.Request["controlname"] + "'. (Web widgets)", User.Current());
                }
            }
            catch (Exception ex)
            {

				if(ex.GetType() != typeof(CustomException))
				{
					ErrorLogging.LogToFile(ex);
				}
				
                jsret.Error = true;
                jsret.Emsg = ex.Message;
                // On failure originalvalue is returned, so the client can restore its previous
                // content.
                jsret.AddedRows.Add(new[] { context.Request["originalvalue"] });
            }
            page.Response.Write(jsret.GetJson());
        }
    }
}
