/*
 * Prepares the per-request data for the helpdesk pages. Init checks site access, sends the visitor
 * to the first-run page while setup is unfinished, and logs out agents whose agent row is no
 * longer active. It then fills the caller's ref parameters from the logo folder, the
 * application-wide look and setup tables, the user's database row and the shortcut cache. For
 * agents it also hands over the user's cache object, with index-building and mail server status
 * copied in. A redirect ends the response before any output is filled, and parameters the code
 * does not reach keep the values the caller passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI.DataVisualization;
using System.Net.Mail;
using GARTATRO.WS.Exclude;
using GARTATRO.Models;
using GARTATRO.Controllers;
using System.Web.Script.Serialization;
using GARTATRO.Enums;
namespace GARTATRO.WS
{
    public class ClientMaster
    {
        public ClientMaster()
        {
        }

        public static void Init(object sender, EventArgs e, ref DataTable hdheader,
            ref string hdlogo, ref DataTable user, ref Dictionary<int, HDShortcut> hdshortcuts,
            ref DataTable hdSettings, ref JsHelpdeskCache hdcache)
        {
            HttpContext context = HttpContext.Current;
            General.CheckWebsiteAccess();
            // The first-run lookup runs only while the session marker is empty; once it holds OK,
            // later requests in the same session skip the query.
            if (User.Current().SessionObjects["firstrun"].ToString() == "")
            {
                Boolean firstrun;
                Boolean.TryParse(DB.ExecuteDataset("SELECT TOP 1 Firstrun FROM TsysConfig").Rows[0]["Firstrun"].ToString(), out firstrun);
                if (firstrun)
                {
                    // Response.Redirect with a single argument ends the response, so nothing below
                    // runs while first-run setup is pending.
                    context.Response.Redirect(General.PathPrefix() + "firstrun.aspx");
                }
                else
                {
                    User.Current().SessionObjects["firstrun"] = "OK";
                }
            }
            if (User.Current().IsAgent())
            {
                // An agent whose row is missing or inactive has the session cleared and abandoned
                // before the redirect, so nothing from it carries over to the login page.
                if (DB.ExecuteDataset(@"SELECT agentid FROM htblagents WHERE agentid = @p1 AND active = 1", true, DB.NewDBParameter("@p1", User.Current().AgentID)).Rows.Count == 0)
                {
                    context.Session.Clear();
                    context.Session.Abandon();
                    context.Response.Redirect(General.PathPrefix() + "login.aspx");
                }
            }
            DirectoryInfo dir = new DirectoryInfo(FolderMethods.GetPath(LSFolder.HelpdeskLogo));
            if (dir.Exists && dir.GetFiles().Count() > 0)
            {
                // Only the first file found in the logo folder is used; hdlogo keeps its incoming
                // value when the folder is missing or empty.
                hdlogo = dir.GetFiles()[0].Name;
            }
            hdheader = (DataTable)context.Application["hdlook"];
            user = DB.ExecuteDataset(@"SELECT * FROM htblusers WHERE userdomain = @p1 AND username = @p2", true,
                    DB.NewDBParameter("@p1", User.Current().UserDomain),
                    DB.NewDBParameter("@p2", User.Current().UserName));
            hdshortcuts = HDShortcutController.GetClonedCachedShortcuts();
            hdSettings = (DataTable)context.Application["hdsetup"];
            if (User.Current().IsAgent())
            {
                hdcache = User.Current().Cache;
                // Missing application entries fall back to false and to an empty list, so the
                // casts do not fail before those values are first stored.
                hdcache.BuildingIndex = (Boolean)(context.Application["BuildingIndex"] ?? false);
                hdcache.SetMailservers((List<String[]>)(context.Application["mailservererrors"] ?? new List<String[]>()));
            }
        }
    }
}
