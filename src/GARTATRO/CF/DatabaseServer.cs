/*
 * Loads and saves the per-server scanning and cleanup settings shown on a settings web page. The
 * settings are stored in rows of tsysASServers, one row per scan server. Load resolves which
 * server is being edited and fills the caller's table of servers. On a postback it calls
 * SaveServerOptions, which compares every posted form field with the stored row, writes an audit
 * log entry for each change, and then writes the whole row back in one UPDATE. On a first request
 * it calls GetServerInfo, which copies the row into the page's controls. Both helpers find
 * controls through the same nested master-page path, so they depend on that page layout.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GARTATRO.CF
{
    /// <summary>
    /// Database server loader and methods
    /// </summary>
    public static class DatabaseServer
    {
        /// <summary>
        /// Loads the specified server name reference.
        /// </summary>
        /// <param name="servername">The server name.</param>
        /// <param name="scanserver">The scan server name.</param>
        /// <param name="servers">The table of scan servers.</param>
        public static void Load(ref string servername, ref string scanserver, ref DataTable servers)
        {
            // The current handler is cast to Page, so Load can only run while an ASP.NET Web Forms
            // page is handling the request; any other handler makes the cast throw.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // The table is returned to the caller through the ref parameter and is sorted by name,
            // so row 0 is the alphabetically first server and serves as the default below.
            servers = DB.ExecuteDataset("SELECT Servername FROM tsysASServers ORDER BY Servername");
            // HttpRequest's indexer looks the key up in the query string, form, cookies and server
            // variables, so the server can be chosen by any of these; null means no server was
            // named.
            scanserver = context.Request["Server"];

            if (scanserver != null)
            {
                // Doubling single quotes keeps the name valid inside the DataTable.Select filter,
                // so a name like a'b becomes the literal 'a''b'. The value is then replaced by the
                // matching row's own Servername. A name with no matching row gives an empty array,
                // and indexing [0] then throws.
                scanserver = servers.Select("Servername='" + scanserver.Replace("'", "''") + "'")[0]["Servername"].ToString();
            }

            // When no server was named, the first row of the sorted table is used. If the table
            // has no rows, Rows[0] throws.
            if (scanserver == null)
            {
                scanserver = servers.Rows[0]["Servername"].ToString();
            }

            if (servers == null)
            {
                throw new ArgumentNullException("servers");
            }

            // On a postback the form values are saved and the controls are not reloaded from the
            // database, so the posted values stay on screen. Only a first request fills the
            // controls from the stored row.
            if (page.IsPostBack)
            {
                // servername is set inside SaveServerOptions only after the checksum passes. If it
                // fails, the caller's servername keeps whatever value it came in with.
                SaveServerOptions(ref servername, ref scanserver);
            }
            else
            {
                GetServerInfo(ref scanserver);
            }

            // The Application flag must have been set earlier as a bool; a missing entry makes the
            // unboxing cast throw. The branch only changes the CSS classes of the three thread
            // text boxes. The class strings carry the limits max99, max99 and max50 on SQL Server,
            // and max8, max8 and max10 otherwise.
            if ((bool)HttpContext.Current.Application["IsSqlServer"])
            {
                // The content placeholder sits two master pages deep, and both levels use the ID
                // MainContent. That is why the posted field names read back in SaveServerOptions
                // start with ctl00$ctl00$MainContent$MainContent$.
                ContentPlaceHolder myContentPlaceHolder = page.Master.Master.FindControl("MainContent").FindControl("MainContent") as ContentPlaceHolder;
                ((TextBox)myContentPlaceHolder.FindControl("IPscanThreads")).CssClass = "integer max99 stylish";
                ((TextBox)myContentPlaceHolder.FindControl("ConcurrentThreads")).CssClass = "integer max99  stylish";
                ((TextBox)myContentPlaceHolder.FindControl("MaxDeploymentThreads")).CssClass = "integer max50 stylish";
            }
            else
            {
                ContentPlaceHolder myContentPlaceHolder = page.Master.Master.FindControl("MainContent").FindControl("MainContent") as ContentPlaceHolder;
                ((TextBox)myContentPlaceHolder.FindControl("IPscanThreads")).CssClass = "integer max8 stylish";
                ((TextBox)myContentPlaceHolder.FindControl("ConcurrentThreads")).CssClass = "integer max8 stylish";
                ((TextBox)myContentPlaceHolder.FindControl("MaxDeploymentThreads")).CssClass = "integer max10 stylish";
            }
        }

        /// <summary>
        /// Reads every setting from the posted form, using the full ASP.NET unique IDs because it
        /// works on raw Request values rather than server controls. Each value is compared with the
        /// stored row, and a LoggingController entry is written for each change. All values are
        /// then written back in one parameterised UPDATE, and update notifications are raised.
        /// Nothing is read or written unless the request checksum is valid.
        /// </summary>
        private static void SaveServerOptions(ref string servername, ref string scanserver)
        {
            HttpContext context = HttpContext.Current;
            // Two request values are handed to General.ValidChecksum. When it returns false the
            // method does nothing at all: no logging, no UPDATE and no update notification.
            string chksm = context.Request["chksm"];
            string checksum = context.Request["chkr"];

            if (General.ValidChecksum(chksm, checksum))
            {

                //Encryption
                GARTATRO.CF.PasswordEncryption encryption = ((CredentialEncryption)context.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                // The hash of the current credential encryption key is stored next to the proxy
                // password, as ProxyPasswordKeyHash. GetServerInfo later compares it with the live
                // hash to show whether the stored password was encrypted under a different key. A
                // null hash is written as DBNull.
                int? hash = ((CredentialEncryption)context.Application["CredentialEncryption"]).credentialEncryptionHash;

                // This flag is set when any proxy-related field changes. It is the only thing that
                // decides whether a Proxy update item is raised after the save.
                bool restartService = false;

                DataRow serverData;

                // The stored row is read before any comparison, so every log entry records the old
                // value from the database. A server with no row aborts the save with an exception
                // before anything is written.
                DataTable dt = DB.ExecuteDataset("SELECT * FROM tsysASServers WHERE Servername=@p1", DB.NewDBParameter("@p1", scanserver));
                if (dt.Rows.Count > 0)
                    serverData = dt.Rows[0];
                else
                    throw new Exception("No server options found in database.");

                // A browser posts a checked checkbox with the value "on" and leaves an unchecked
                // one out of the form entirely. A missing key therefore maps to 0. The int is kept
                // because it is the value sent to the database parameter.
                int _DELHIST = (context.Request["ctl00$ctl00$MainContent$MainContent$DELHIST"] == "on") ? 1 : 0;
                var _DELHIST_Bit = Convert.ToBoolean(_DELHIST);
                // Both sides are compared as text. bool.ToString gives "True" or "False", and a
                // bit column read into a DataRow also prints as "True" or "False". So a box that
                // is checked and a stored 1 both give "True", and no log entry is written.
                if (_DELHIST_Bit.ToString() != serverData["delhist"].ToString())
                {
                    // The last argument "checkbox" is passed only for boolean settings. The
                    // numeric settings further down call the overload without it. DataRow column
                    // lookup falls back to a case-insensitive match, so the differing spellings
                    // such as delhist still resolve.
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Delete history from all history tables after x days' checkbox. (History cleanup options)",
                      (bool.Parse(serverData["delhist"].ToString())),
                      Convert.ToBoolean(_DELHIST),
                      User.Current(), "checkbox");
                }

                int _REFRADCOMP = (context.Request["ctl00$ctl00$MainContent$MainContent$REFRADCOMP"] == "on") ? 1 : 0;
                var _REFRADCOMP_Bit = Convert.ToBoolean(_REFRADCOMP);
                if (_REFRADCOMP_Bit.ToString() != serverData["REFRADCOMP"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Refresh active directory computer details' checkbox. (Asset cleanup options)",
                      (bool.Parse(serverData["refradcomp"].ToString())),
                      Convert.ToBoolean(_REFRADCOMP),
                      User.Current(), "checkbox");
                }

                int _REFRADUSERS = (context.Request["ctl00$ctl00$MainContent$MainContent$REFRADUSERS"] == "on") ? 1 : 0;
                var _REFRADUSERS_Bit = Convert.ToBoolean(_REFRADUSERS);
                if (_REFRADUSERS_Bit.ToString() != serverData["REFRADUSERS"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Refresh Active Directory user details (Department, telephone,... ) in the Ralvorix database' checkbox. (User cleanup options)",
                      (bool.Parse(serverData["REFRADUSERS"].ToString())),
                      Convert.ToBoolean(_REFRADUSERS),
                      User.Current(), "checkbox");
                }

                int _RMADUSER = (context.Request["ctl00$ctl00$MainContent$MainContent$RMADUSER"] == "on") ? 1 : 0;
                var _RMADUSER_Bit = Convert.ToBoolean(_RMADUSER);
                if (_RMADUSER_Bit.ToString() != serverData["RMADUSER"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Remove users not found in Active Directory from the Ralvorix database' checkbox. (User cleanup options)",
                      (bool.Parse(serverData["RMADUSER"].ToString())),
                      Convert.ToBoolean(_RMADUSER),
                      User.Current(), "checkbox");
                }

                int _RMDIUSER = (context.Request["ctl00$ctl00$MainContent$MainContent$RMDIUSER"] == "on") ? 1 : 0;
                var _RMDIUSER_Bit = Convert.ToBoolean(_RMDIUSER);
                if (_RMDIUSER_Bit.ToString() != serverData["RMDIUSER"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                      1,
                      "Altered 'Remove users disabled in Active Directory from the Ralvorix database' checkbox. (User cleanup options)",
                      (bool.Parse(serverData["RMDIUSER"].ToString())),
                      Convert.ToBoolean(_RMDIUSER),
                      User.Current(), "checkbox");
                }

                int _MAKEACTIVE = (context.Request["ctl00$ctl00$MainContent$MainContent$MAKEACTIVE"] == "on") ? 1 : 0;
                var _MAKEACTIVE_Bit = Convert.ToBoolean(_MAKEACTIVE);
                if (_MAKEACTIVE_Bit.ToString() != serverData["MAKEACTIVE"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Automatically make non-active assets active when they are rescanned' checkbox. (Asset cleanup options)",
                      (bool.Parse(serverData["MAKEACTIVE"].ToString())),
                      Convert.ToBoolean(_MAKEACTIVE),
                      User.Current(), "checkbox");
                }

                // When the field is absent, the boxed int 60 becomes the value; when it is
                // present, the posted string is kept and parsed by Convert.ToInt32. The same
                // object is later bound to @p33, so an absent field stores 60. A non-numeric
                // posted string throws a FormatException before the UPDATE runs.
                Object DELHISTDAYS = context.Request["ctl00$ctl00$MainContent$MainContent$DELHISTDAYS"] ?? (object)60;
                if (Convert.ToInt32(DELHISTDAYS) != Convert.ToInt32(serverData["DELHISTDAYS"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Delete history from all history tables after x days'. (History cleanup options)",
                      (Convert.ToInt32(serverData["DELHISTDAYS"])),
                      (Convert.ToInt32(DELHISTDAYS)),
                      User.Current());
                }

                // Same pattern as above: an absent field falls back to 60, and the raw object is
                // what gets stored.
                Object DELEVENTDAYS = context.Request["ctl00$ctl00$MainContent$MainContent$DELEVENTDAYS"] ?? (object)60;
                if (Convert.ToInt32(DELEVENTDAYS) != Convert.ToInt32(serverData["DELEVENTDAYS"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Delete eventlog entries after x days'. (History cleanup options)",
                      (Convert.ToInt32(serverData["DELEVENTDAYS"])),
                      (Convert.ToInt32(DELEVENTDAYS)),
                      User.Current());
                }

                // Same pattern: an absent field falls back to 30.
                Object DELSYSLOGDAYS = context.Request["ctl00$ctl00$MainContent$MainContent$DELSYSLOGDAYS"] ?? (object)30;
                if (Convert.ToInt32(DELSYSLOGDAYS) != Convert.ToInt32(serverData["DELSYSLOGDAYS"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Delete system errorlog entries after x days'. (History cleanup options)",
                      (Convert.ToInt32(serverData["DELSYSLOGDAYS"])),
                      (Convert.ToInt32(DELSYSLOGDAYS)),
                      User.Current());
                }

                // Same pattern: an absent field falls back to 240.
                Object DELLOGONINFO = context.Request["ctl00$ctl00$MainContent$MainContent$DELLOGONINFO"] ?? (object)240;
                if (Convert.ToInt32(DELLOGONINFO) != Convert.ToInt32(serverData["DELLOGONINFO"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Delete logon information after x days'. (History cleanup options)",
                      (Convert.ToInt32(serverData["DELLOGONINFO"])),
                      (Convert.ToInt32(DELLOGONINFO)),
                      User.Current());
                }

                Object DELDEPLOYMENTLOGDAYS = context.Request["ctl00$ctl00$MainContent$MainContent$DELDEPLOYMENTLOGDAYS"] ?? (object)60;
                if (Convert.ToInt32(DELDEPLOYMENTLOGDAYS) != Convert.ToInt32(serverData["DELDEPLOYMENTLOGDAYS"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Delete deployment logs after x days'. (History cleanup options)",
                      (Convert.ToInt32(serverData["DELDEPLOYMENTLOGDAYS"])),
                      (Convert.ToInt32(DELDEPLOYMENTLOGDAYS)),
                      User.Current());
                }

                // The two asset-age fields each fall back to 180 days when absent.
                Object DELCOMPDAYS = context.Request["ctl00$ctl00$MainContent$MainContent$DELCOMPDAYS"] ?? (object)180;
                if (Convert.ToInt32(DELCOMPDAYS) != Convert.ToInt32(serverData["DELCOMPDAYS"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Permanently delete assets not seen in the last x days'. (Asset cleanup options)",
                      (Convert.ToInt32(serverData["DELCOMPDAYS"])),
                      (Convert.ToInt32(DELCOMPDAYS)),
                      User.Current());
                }

                Object NACOMPDAYS = context.Request["ctl00$ctl00$MainContent$MainContent$NACOMPDAYS"] ?? (object)180;
                if (Convert.ToInt32(NACOMPDAYS) != Convert.ToInt32(serverData["NACOMPDAYS"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Set assets to non-active if not seen in the last x days'. (Asset cleanup options)",
                      (Convert.ToInt32(serverData["NACOMPDAYS"])),
                      (Convert.ToInt32(NACOMPDAYS)),
                      User.Current());
                }

                // Checkbox flags for asset cleanup use the same "on"/absent rule and the same text
                // comparison as the flags above.
                int _NACOMP = (context.Request["ctl00$ctl00$MainContent$MainContent$NACOMP"] == "on") ? 1 : 0;
                var _NACOMP_Bit = Convert.ToBoolean(_NACOMP);
                if (_NACOMP_Bit.ToString() != serverData["NACOMP"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Set assets to non-active if not seen in the last x days' checkbox. (Asset cleanup options)",
                      (bool.Parse(serverData["NACOMP"].ToString())), (Convert.ToBoolean(_NACOMP)), User.Current(), "checkbox");
                }

                int _DELCOMP = (context.Request["ctl00$ctl00$MainContent$MainContent$DELCOMP"] == "on") ? 1 : 0;
                var _DELCOMP_Bit = Convert.ToBoolean(_DELCOMP);
                if (_DELCOMP_Bit.ToString() != serverData["DELCOMP"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Permanently delete assets not seen in the last x days' checkbox. (Asset cleanup options)",
                      (bool.Parse(serverData["DELCOMP"].ToString())),
                      (Convert.ToBoolean(_DELCOMP)),
                      User.Current(), "checkbox");
                }

                int _RMADCOMP = (context.Request["ctl00$ctl00$MainContent$MainContent$RMADCOMP"] == "on") ? 1 : 0;
                var _RMADCOMP_Bit = Convert.ToBoolean(_RMADCOMP);
                if (_RMADCOMP_Bit.ToString() != serverData["RMADCOMP"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Remove computers not found in Active Directory from the Ralvorix database' checkbox. (Asset cleanup options)",
                      (bool.Parse(serverData["RMADCOMP"].ToString())),
                      Convert.ToBoolean(_RMADCOMP),
                      User.Current(), "checkbox");
                }

                int _NAADCOMP = (context.Request["ctl00$ctl00$MainContent$MainContent$NAADCOMP"] == "on") ? 1 : 0;
                var _NAADCOMP_Bit = Convert.ToBoolean(_NAADCOMP);
                if (_NAADCOMP_Bit.ToString() != serverData["NAADCOMP"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Set Computers to non-active if not found in Active Directory' checkbox. (Asset cleanup options)",
                      (bool.Parse(serverData["NAADCOMP"].ToString())),
                      Convert.ToBoolean(_NAADCOMP),
                      User.Current(), "checkbox");
                }

                int _RMDICOMP = (context.Request["ctl00$ctl00$MainContent$MainContent$RMDICOMP"] == "on") ? 1 : 0;
                var _RMDICOMP_Bit = Convert.ToBoolean(_RMDICOMP);
                if (_RMDICOMP_Bit.ToString() != serverData["RMDICOMP"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Remove Computers disabled in Active Directory from the Ralvorix database' checkbox. (Asset cleanup options)",
                      (bool.Parse(serverData["RMDICOMP"].ToString())),
                      Convert.ToBoolean(_RMDICOMP),
                      User.Current(), "checkbox");
                }

                int _NADICOMP = (context.Request["ctl00$ctl00$MainContent$MainContent$NADICOMP"] == "on") ? 1 : 0;
                var _NADICOMP_Bit = Convert.ToBoolean(_NADICOMP);
                if (_NADICOMP_Bit.ToString() != serverData["NADICOMP"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Set computers to non-active if disabled in Active Directory' checkbox. (Asset cleanup options)",
                      (bool.Parse(serverData["NADICOMP"].ToString())),
                      Convert.ToBoolean(_NADICOMP),
                      User.Current(), "checkbox");
                }

                // The four event-log flags come from controls whose IDs (chkscanev...) differ from
                // their column names (EVwarning and so on). GetServerInfo uses the same mapping in
                // the opposite direction.
                int EVwarning = (context.Request["ctl00$ctl00$MainContent$MainContent$chkscanevwarning"] == "on") ? 1 : 0;
                var EVwarning_Bit = Convert.ToBoolean(EVwarning);
                if (EVwarning_Bit.ToString() != serverData["EVwarning"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Scan Warning events' checkbox. (Eventlog scanning)",
                      (bool.Parse(serverData["EVwarning"].ToString())),
                      Convert.ToBoolean(EVwarning),
                      User.Current(), "checkbox");
                }

                int EVinfo = (context.Request["ctl00$ctl00$MainContent$MainContent$chkscanevinformation"] == "on") ? 1 : 0;
                var EVinfo_Bit = Convert.ToBoolean(EVinfo);
                if (EVinfo_Bit.ToString() != serverData["EVinfo"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                      1,
                      "Altered 'Scan Information events' checkbox. (Eventlog scanning)",
                      (bool.Parse(serverData["EVinfo"].ToString())),
                      Convert.ToBoolean(EVinfo),
                      User.Current(), "checkbox");
                }

                int EVsuccess = (context.Request["ctl00$ctl00$MainContent$MainContent$chkscanevsuccess"] == "on") ? 1 : 0;
                var EVsuccess_Bit = Convert.ToBoolean(EVsuccess);
                if (EVsuccess_Bit.ToString() != serverData["EVsuccess"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Scan Success audit events' checkbox. (Eventlog scanning)",
                      (bool.Parse(serverData["EVsuccess"].ToString())),
                      Convert.ToBoolean(EVsuccess),
                      User.Current(), "checkbox");
                }

                int EVfailure = (context.Request["ctl00$ctl00$MainContent$MainContent$chkscanevfailure"] == "on") ? 1 : 0;
                var EVfailure_Bit = Convert.ToBoolean(EVfailure);
                if (EVfailure_Bit.ToString() != serverData["EVfailure"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                      1,
                      "Altered 'Scan Failure events' checkbox. (Eventlog scanning)",
                      (bool.Parse(serverData["EVfailure"].ToString())),
                      Convert.ToBoolean(EVfailure),
                      User.Current(), "checkbox");
                }

                // The edited server is fixed here, before the UPDATE. Its WHERE clause uses
                // servername, and the caller receives this value through the ref parameter.
                servername = scanserver;

                // The listen port falls back to 9524 when absent. As with the day counts, the
                // posted text itself is bound to @p50.
                Object Listenport = context.Request["ctl00$ctl00$MainContent$MainContent$Listenport"] ?? (object)9524;
                if (Convert.ToInt32(Listenport) != Convert.ToInt32(serverData["Listenport"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Listen port'. (Service options)",
                      (Convert.ToInt32(serverData["Listenport"])),
                      (Convert.ToInt32(Listenport)),
                      User.Current());
                }

                // Thread counts fall back to 12 (computer threads), 50 (IP threads) and 12
                // (deployment threads) when absent. Load gives these text boxes CSS classes that
                // carry upper limits, but no limit is enforced on this side.
                Object ConcurrentThreads = context.Request["ctl00$ctl00$MainContent$MainContent$ConcurrentThreads"] ?? (object)12;
                if (Convert.ToInt32(ConcurrentThreads) != Convert.ToInt32(serverData["ConcurrentThreads"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                       1,
                      "Altered 'Computer threads'. (Service options)",
                      (Convert.ToInt32(serverData["ConcurrentThreads"])),
                      (Convert.ToInt32(ConcurrentThreads)),
                      User.Current());
                }

                Object IPscanThreads = context.Request["ctl00$ctl00$MainContent$MainContent$IPscanThreads"] ?? (object)50;
                if (Convert.ToInt32(IPscanThreads) != Convert.ToInt32(serverData["IPscanThreads"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'IP threads'. (Service options)",
                      (Convert.ToInt32(serverData["IPscanThreads"])),
                      (Convert.ToInt32(IPscanThreads)),
                      User.Current());
                }

                Object MaxDeploymentThreads = context.Request["ctl00$ctl00$MainContent$MainContent$MaxDeploymentThreads"] ?? (object)12;
                // Unlike the other numeric fields, this one is compared as text. The parsed int is
                // turned back into a string, so a posted "012" becomes "12" and matches a stored
                // 12.
                if ((Convert.ToInt32(MaxDeploymentThreads)).ToString() != serverData["MaxDeploymentThreads"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                      1,
                      "Altered 'Deployment threads'. (Service options)",
                      (Convert.ToInt32(serverData["MaxDeploymentThreads"])),
                      (Convert.ToInt32(MaxDeploymentThreads)),
                      User.Current());
                }

                // Changing either proxy checkbox marks the proxy configuration for reloading as
                // well as logging the change.
                int enableProxy = (context.Request["ctl00$ctl00$MainContent$MainContent$enableProxy"] == "on") ? 1 : 0;
                var enableProxy_Bit = Convert.ToBoolean(enableProxy);
                if (enableProxy_Bit.ToString() != serverData["enableProxy"].ToString())
                {
                    restartService = true;
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Enable proxy server' checkbox. (Proxy server)",
                      (bool.Parse(serverData["enableProxy"].ToString())),
                      Convert.ToBoolean(enableProxy),
                      User.Current(),
                      "checkbox"
                      );
                }

                int enableProxyAuth = (context.Request["ctl00$ctl00$MainContent$MainContent$enableProxyAuth"] == "on") ? 1 : 0;
                var enableProxyAuth_Bit = Convert.ToBoolean(enableProxyAuth);
                if (enableProxyAuth_Bit.ToString() != serverData["enableProxyAuth"].ToString())
                {
                    restartService = true;
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Enable proxy authorization' checkbox. (Proxy server)",
                      (bool.Parse(serverData["enableProxyAuth"].ToString())),
                      Convert.ToBoolean(enableProxyAuth),
                      User.Current(), "checkbox");
                }

                // int.TryParse leaves 0 on an empty, missing or non-numeric value. That 0 is both
                // compared with the stored port and bound to @proxyPort, so an unparsable port is
                // saved as 0 when the proxy is enabled.
                int proxyPort;
                int.TryParse(context.Request["ctl00$ctl00$MainContent$MainContent$proxyPort"], out proxyPort);
                if (proxyPort.ToString() != serverData["proxyPort"].ToString())
                {
                    restartService = true;
                }

                // Proxy name, login and domain changes only set restartService. Unlike the other
                // settings, they write no log entry.
                string proxyName = (context.Request["ctl00$ctl00$MainContent$MainContent$proxyName"] ?? "");
                if (proxyName != serverData["proxyName"].ToString())
                {
                    restartService = true;
                }

                string proxyLogin = (context.Request["ctl00$ctl00$MainContent$MainContent$proxyLogin"] ?? "");
                if (proxyLogin != serverData["proxyLogin"].ToString())
                {
                    restartService = true;
                }

                // The password box is compared with the mask "*****" rather than with the stored
                // value. Any other posted text, including an empty string, counts as a new
                // password.
                string proxyPassword = context.Request["ctl00$ctl00$MainContent$MainContent$proxyPassword"] ?? "";
                // A posted value other than the mask triggers a proxy reload even when the new
                // text equals the old password.
                if (proxyPassword != "*****")
                {
                    restartService = true;
                }

                string proxyDomain = context.Request["ctl00$ctl00$MainContent$MainContent$proxyDomain"] ?? "";
                if (proxyDomain != serverData["proxyDomain"].ToString())
                {
                    restartService = true;
                }

                // The timeout follows the same TryParse rule as the port, so an unparsable value
                // is compared and saved as 0. Unlike the port, it is always written.
                int proxyTimeout;
                int.TryParse(context.Request["ctl00$ctl00$MainContent$MainContent$ProxyTimeout"], out proxyTimeout);
                if (proxyTimeout.ToString() != serverData["ProxyTimeout"].ToString())
                {
                    restartService = true;
                }
                int enableWarrantyScanning = (context.Request["ctl00$ctl00$MainContent$MainContent$enableWarrantyScanning"] == "on") ? 1 : 0;
                var enableWarrantyScanning_Bit = Convert.ToBoolean(enableWarrantyScanning);
                // The flag is compared as text like the other checkboxes. When it differs, every
                // server's flag is cleared first, and the main UPDATE then sets only this server's
                // value. This keeps warranty tracking on at most one server, which matches
                // GetServerInfo disabling the box when another server already has it.
                if (enableWarrantyScanning_Bit.ToString() != serverData["enableWarrantyScanning"].ToString())
                {
                    DB.ExecuteNonQuery("UPDATE tsysASServers SET enableWarrantyScanning=0");
                    Controllers.LoggingController.InsertLogItem(
                        1,
                      "Altered 'Enable Warranty tracking on this server' checkbox. (Warranty tracking)",
                      (bool.Parse(serverData["enableWarrantyScanning"].ToString())),
                      Convert.ToBoolean(enableWarrantyScanning),
                      User.Current(),
                      "checkbox");
                }

                // Stored as a bool here rather than as 0/1. It is compared directly with the
                // stored value by unboxing the DoFallbackScanning column.
                bool fallbackScanningEnabled =
                    context.Request["ctl00$ctl00$MainContent$MainContent$fallbackScanning"] == "on";

                // setup  some quick sql
                string sql = "enableWarrantyScanning=@enableWarrantyScanning,EVfailure=@EVfailure,EVsuccess=@EVsuccess,";
                // The SET list is built from fixed text with named parameters only. No user input
                // is concatenated into the SQL, and every placeholder here needs a matching
                // NewDBParameter in the UPDATE call.
                sql += "EVinfo=@EVinfo,EVwarning=@EVwarning,Listenport=@p50,ConcurrentThreads=@p51,IPscanThreads=@p52,";
                sql += "MaxDeploymentThreads=@MaxDeploymentThreads,";
                sql += "DELHIST=@p2,REFRADCOMP=@p7,REFRADUSERS=@p8,";
                sql += "DELCOMP=@p9,NACOMP=@p10,RMADUSER=@p11,RMDIUSER=@p12,";
                sql += "MAKEACTIVE=@p13,DELHISTDAYS=@p33,DELEVENTDAYS=@p34,";
                sql += "DELSYSLOGDAYS=@p35,DELLOGONINFO=@p36,DELCOMPDAYS=@p37,";
                sql += "NACOMPDAYS=@p38,DELDEPLOYMENTLOGDAYS=@p39,";
                sql += "RMADCOMP=@p46,NAADCOMP=@p47,RMDICOMP=@p48,NADICOMP=@p49,";
                sql += "DELUptimeDays=@DELUptimeDays,renamedComputerDetection=@comprename, ScanHistoryDays=@scanlogdelete, ProxyTimeout=@proxyTimeout, DoFallbackScanning = @doFallbackScanning";

                // These columns are always written. The proxy columns added below depend on the
                // posted checkboxes.
                sql += ",enableProxy=@enableProxy,enableProxyAuth=@enableProxyAuth, " +
                       "delConfigurationLogDays=@delConfigurationLogDays, delloginlogdays=@delloginlogdays, delPerformanceCounterDays=@delPerformanceCounterDays";
                // Login and domain are written only while proxy authentication is on. When the box
                // is off, the stored values stay as they are, although their parameters are still
                // passed.
                if (enableProxyAuth == 1)
                {
                    sql += ",proxyLogin=@proxyLogin,proxyDomain=@proxyDomain";
                }
                // Port and name are written only while the proxy is enabled; otherwise the stored
                // values are kept.
                if (enableProxy == 1)
                {
                    sql += ",proxyPort=@proxyPort,proxyName=@proxyName";
                }
                // The mask means the password was not changed, so the password column and its key
                // hash are left out of the SET list.
                if (proxyPassword != "*****")
                {
                    sql += ",proxyPassword=@proxyPassword, ProxyPasswordKeyHash = @hash";
                }

                // Only a real new password is encrypted. An empty string is stored as empty, and
                // the mask never reaches the UPDATE because its column is excluded above. The
                // encoding happens after the SQL text is built but before the parameter is bound,
                // so @proxyPassword receives the encrypted value.
                if (proxyPassword != "" && proxyPassword != "*****")
                {
                    proxyPassword = encryption.EncodePassword(proxyPassword);
                }

                // The direct (bool) unboxing assumes the column is a non-null bit. A DBNull value
                // would throw an InvalidCastException.
                if (fallbackScanningEnabled != (bool)serverData["DoFallbackScanning"])
                {
                    Controllers.LoggingController.InsertLogItem(
                      1,
                      "Altered 'Enable fallback scanning'",
                      (bool)serverData["DoFallbackScanning"],
                      fallbackScanningEnabled,
                      User.Current()
                      );
                }

                // These day counts default to an empty string, not a number. Convert.ToInt32
                // rejects an empty string with a FormatException, so a missing field stops the
                // save at the comparison. When the field is present, the string itself is bound to
                // the parameter.
                string _DELUptimeDays = (context.Request["ctl00$ctl00$MainContent$MainContent$DELUptimeDays"] ?? "");

                // The stored value is converted to int as well, so "30" and 30 compare equal.
                if (Convert.ToInt32(_DELUptimeDays) != Convert.ToInt32(serverData["DELUptimeDays"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                      1,
                      "Altered 'Delete uptime data after x days'. (History cleanup options)",
                      (Convert.ToInt32(serverData["DELUptimeDays"])),
                      (Convert.ToInt32(_DELUptimeDays)),
                      User.Current()
                      );
                }
                // The form ID here is lowercase, while the log reads the stored value as
                // delConfigurationLogDays. The case-insensitive column lookup lets both spellings
                // reach the same column.
                string delconfigurationlogdays = (context.Request["ctl00$ctl00$MainContent$MainContent$delconfigurationlogdays"] ?? "");

                if (Convert.ToInt32(delconfigurationlogdays) != Convert.ToInt32(serverData["delconfigurationlogdays"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                      1,
                      "Altered 'Delete configuration logs older than x days'. (History cleanup options)",
                      (Convert.ToInt32(serverData["delConfigurationLogDays"])),
                      (Convert.ToInt32(delconfigurationlogdays)),
                      User.Current()
                      );
                }
                // Same empty-string rule as the uptime field.
                string delloginlogdays = (context.Request["ctl00$ctl00$MainContent$MainContent$delLoginLogDays"] ?? "");
                if (Convert.ToInt32(delloginlogdays) != Convert.ToInt32(serverData["delLoginLogDays"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                      1,
                      "Altered 'Delete login logs older than x days'. (History cleanup options)",
                      (Convert.ToInt32(serverData["delLoginLogDays"])),
                      (Convert.ToInt32(delloginlogdays)),
                      User.Current()
                      );
                }

                // Same empty-string rule as the uptime field.
                string delperformancecounterdays = (context.Request["ctl00$ctl00$MainContent$MainContent$delPerformanceCounterDays"] ?? "");

                if (Convert.ToInt32(delperformancecounterdays) != Convert.ToInt32(serverData["delPerformanceCounterDays"]))
                {
                    Controllers.LoggingController.InsertLogItem(
                      1,
                      "Altered 'Delete performance counter data older than x days'. (History cleanup options)",
                      (Convert.ToInt32(serverData["delPerformanceCounterDays"])),
                      (Convert.ToInt32(delperformancecounterdays)),
                      User.Current()
                      );
                }

                // Stored as renamedComputerDetection through the @comprename parameter.
                int renamedComputerDetection = (context.Request["ctl00$ctl00$MainContent$MainContent$renamedComputerDetection"] == "on") ? 1 : 0;
                var renamedComputerDetection_Bit = Convert.ToBoolean(renamedComputerDetection);
                if (renamedComputerDetection_Bit.ToString() != serverData["renamedComputerDetection"].ToString())
                {
                    Controllers.LoggingController.InsertLogItem(
                    1,
                      "Altered 'Detect when a computer has been renamed' checkbox. (Computer renaming detection)",
                      (bool.Parse(serverData["renamedComputerDetection"].ToString())),
                      Convert.ToBoolean(renamedComputerDetection),
                      User.Current(), "checkbox");
                }


                // ScanHistoryDays encodes three states in one column: -1 means scan logging is
                // off, 0 means logs are kept and never deleted, and any positive value is the
                // number of days after which logs are deleted. GetServerInfo decodes the same
                // three states into two checkboxes and a text box.
                int ScanHistoryDays;
                // Reads the posted day count first, only to log a change of the number. The result
                // is overwritten below by the checkbox logic, so the number is saved only when
                // both KEEPSCANLOGS and DELETESCANLOGS are on. Int32.Parse throws on a non-numeric
                // value.
                if (context.Request["ctl00$ctl00$MainContent$MainContent$KEEPSCANLOGSDAYS"] != null)
                {
                    ScanHistoryDays = Int32.Parse(context.Request["ctl00$ctl00$MainContent$MainContent$KEEPSCANLOGSDAYS"]);
                    // No day-count entry is logged when the stored value is 0. In that state no
                    // number was in effect, so the change is covered by the checkbox entry further
                    // down.
                    if (ScanHistoryDays != Convert.ToInt32(serverData["SCANHISTORYDAYS"]) && Convert.ToInt32(serverData["SCANHISTORYDAYS"]) != 0)
                    {
                        Controllers.LoggingController.InsertLogItem(
                             1,
                             "Altered 'Delete scan logs after x days'. (Scan logging)",
                         (Convert.ToInt32(serverData["SCANHISTORYDAYS"])),
                         ScanHistoryDays,
                             User.Current());
                    }
                }

                // Logging is turned on here. The second "on" check in the next line repeats this
                // condition, so only the stored -1 test decides the log entry.
                if (context.Request["ctl00$ctl00$MainContent$MainContent$KEEPSCANLOGS"] == "on")
                {
                    // An entry is written only when logging was off (-1) before. The old value is
                    // false and the new value is true.
                    if ((int)serverData["ScanHistoryDays"] == -1 && context.Request["ctl00$ctl00$MainContent$MainContent$KEEPSCANLOGS"] == "on")
                    {
                        Controllers.LoggingController.InsertLogItem(
                            1,
                          "Altered 'Enable scan logging' checkbox. (Scan logging)",
                          ((int)serverData["ScanHistoryDays"] != -1),
                          (context.Request["ctl00$ctl00$MainContent$MainContent$KEEPSCANLOGS"] == "on"),
                          User.Current(), "checkbox");
                    }

                    // With deletion on, the posted day count becomes the stored value, for example
                    // 45 becomes 45. This Parse throws if KEEPSCANLOGSDAYS was not posted.
                    if (context.Request["ctl00$ctl00$MainContent$MainContent$DELETESCANLOGS"] == "on")
                    {
                        ScanHistoryDays = Int32.Parse(context.Request["ctl00$ctl00$MainContent$MainContent$KEEPSCANLOGSDAYS"]);
                    }
                    else
                    {
                        // Logging is on without deletion, which is encoded as 0.
                        ScanHistoryDays = 0;
                    }
                }
                else
                {
                    // An entry is written only when logging was on before, meaning any stored
                    // value other than -1. Turning logging off always stores -1, whatever day
                    // count was posted.
                    if ((int)serverData["ScanHistoryDays"] != -1 && context.Request["ctl00$ctl00$MainContent$MainContent$KEEPSCANLOGS"] == null)
                    {
                        Controllers.LoggingController.InsertLogItem(
                            1,
                          "Altered 'Enable scan logging' checkbox. (Scan logging)",
                          ((int)serverData["ScanHistoryDays"] != -1),
                          ((context.Request["ctl00$ctl00$MainContent$MainContent$KEEPSCANLOGS"] == "on") ? 1 : 0) != 0,
                          User.Current(), "checkbox");
                    }
                    ScanHistoryDays = -1;
                }

                // Logs the DELETESCANLOGS checkbox when the stored state really changes. Going
                // from -1 to 0 is skipped because only the enable checkbox changed. Going from a
                // positive value to -1 is also skipped: in the 30 → -1 case the innermost test
                // fails, since the new value is -1 and the old value is not 0. Going from 0 to 45
                // logs the old value false and the new value true.
                if (ScanHistoryDays != Int32.Parse(serverData["scanhistorydays"].ToString()))
                {
                    if (ScanHistoryDays != 0 || Int32.Parse(serverData["scanhistorydays"].ToString()) != -1)
                    {
                        if (ScanHistoryDays != -1 || Int32.Parse(serverData["scanhistorydays"].ToString()) == 0)
                        {
                            Controllers.LoggingController.InsertLogItem(
                                 1,
                                 "Altered 'Delete scan logs after x days' checkbox. (Scan logging)",
                                 ((int)serverData["ScanHistoryDays"] != 0 && ((int)serverData["ScanHistoryDays"] != -1)),
                              context.Request["ctl00$ctl00$MainContent$MainContent$DELETESCANLOGS"] == "on",
                                 User.Current(),
                                 "checkbox");
                        }
                    }
                }

                // One UPDATE writes all settings for the row named by servername. Parameters are
                // passed even when the matching column was left out of the SET list. The day and
                // port values are passed as the posted objects or strings, not as the ints used in
                // the comparisons.
                DB.ExecuteNonQuery("UPDATE tsysASServers SET " + sql + " WHERE Servername=@Servername",
                                   DB.NewDBParameter("@Servername", servername),
                                   DB.NewDBParameter("@p2", _DELHIST),
                                   DB.NewDBParameter("@p7", _REFRADCOMP),
                                   DB.NewDBParameter("@p8", _REFRADUSERS),
                                   DB.NewDBParameter("@p9", _DELCOMP),
                                   DB.NewDBParameter("@p10", _NACOMP),
                                   DB.NewDBParameter("@p11", _RMADUSER),
                                   DB.NewDBParameter("@p12", _RMDIUSER),
                                   DB.NewDBParameter("@p13", _MAKEACTIVE),
                                   DB.NewDBParameter("@p33", DELHISTDAYS),
                                   DB.NewDBParameter("@p34", DELEVENTDAYS),
                                   DB.NewDBParameter("@p35", DELSYSLOGDAYS),
                                   DB.NewDBParameter("@p36", DELLOGONINFO),
                                   DB.NewDBParameter("@p37", DELCOMPDAYS),
                                   DB.NewDBParameter("@p38", NACOMPDAYS),
                                   DB.NewDBParameter("@p39", DELDEPLOYMENTLOGDAYS),
                                   DB.NewDBParameter("@p46", _RMADCOMP),
                                   DB.NewDBParameter("@p47", _NAADCOMP),
                                   DB.NewDBParameter("@p48", _RMDICOMP),
                                   DB.NewDBParameter("@p49", _NADICOMP),
                                   DB.NewDBParameter("@p50", Listenport),
                                   DB.NewDBParameter("@p51", ConcurrentThreads),
                                   DB.NewDBParameter("@p52", IPscanThreads),
                                   DB.NewDBParameter("@MaxDeploymentThreads", MaxDeploymentThreads),
                                   DB.NewDBParameter("@EVwarning", EVwarning),
                                   DB.NewDBParameter("@EVinfo", EVinfo),
                                   DB.NewDBParameter("@EVsuccess", EVsuccess),
                                   DB.NewDBParameter("@EVfailure", EVfailure),
                                   DB.NewDBParameter("@enableProxy", enableProxy),
                                   DB.NewDBParameter("@enableProxyAuth", enableProxyAuth),
                                   DB.NewDBParameter("@proxyPort", proxyPort),
                                   DB.NewDBParameter("@proxyName", proxyName),
                                   DB.NewDBParameter("@proxyLogin", proxyLogin),
                                   DB.NewDBParameter("@proxyPassword", proxyPassword),
                                   DB.NewDBParameter("@proxyDomain", proxyDomain),
                                   DB.NewDBParameter("@enableWarrantyScanning", enableWarrantyScanning),
                                   DB.NewDBParameter("@DELUptimeDays", _DELUptimeDays),
                                   DB.NewDBParameter("@comprename", renamedComputerDetection),
                                   DB.NewDBParameter("@scanlogdelete", ScanHistoryDays),
                                   DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash),
                                   DB.NewDBParameter("@delConfigurationLogDays", delconfigurationlogdays),
                                   DB.NewDBParameter("@delloginlogdays", delloginlogdays),
                                   DB.NewDBParameter("@delPerformanceCounterDays", delperformancecounterdays),
                                   DB.NewDBParameter("@proxyTimeout", proxyTimeout),
                                   DB.NewDBParameter("@doFallbackScanning", fallbackScanningEnabled));

                // The shared file-encryption switch in tsysconfig is saved only when more than one
                // server row exists. GetServerInfo shows the checkbox under the same count rule.
                // Afterwards the credential encryption key is reloaded into the Application-wide
                // object.
                int count = DB.ExecuteDataset("SELECT * FROM tsysASServers ORDER BY Servername").Rows.Count;
                if (count > 1)
                {
                    bool useFileEncryption = (context.Request["ctl00$ctl00$MainContent$MainContent$UseFileEncryption"] == "on");
                    DB.ExecuteNonQuery("UPDATE tsysconfig SET UseFileEncryption = @UseFileEncryption", DB.NewDBParameter("@UseFileEncryption", useFileEncryption));

                    ((CredentialEncryption)context.Application["CredentialEncryption"]).LoadCredentialEncryptionKey();
                }


                // An AsServers update is always raised after a valid save. The Proxy update is
                // raised only when a proxy field changed.
                Controllers.UpdateController.Update(new Enums.UpdateItem[] { Enums.UpdateItem.AsServers });

                if (restartService)
                {
                    Controllers.UpdateController.Update(new Enums.UpdateItem[] { Enums.UpdateItem.Proxy });
                }

            }
        }

        /// <summary>
        /// Fills the page controls from the stored row of one server, for the first, non-postback
        /// request. It reads rows[0] without a count check, so a server with no row throws an
        /// IndexOutOfRangeException. It also sets the control states that depend on other servers:
        /// the warranty lock and the file-encryption checkbox.
        /// </summary>
        private static void GetServerInfo(ref string scanserver)
        {
            Page page = (Page)HttpContext.Current.Handler;
            // The same row query as SaveServerOptions. Control IDs match the posted field names
            // that SaveServerOptions reads back, so renaming a control here also changes its
            // posted key.
            DataTable dt = DB.ExecuteDataset("SELECT * FROM tsysASServers WHERE Servername=@p1", DB.NewDBParameter("@p1", scanserver));
            ContentPlaceHolder myContentPlaceHolder = page.Master.Master.FindControl("MainContent").FindControl("MainContent") as ContentPlaceHolder;
            ((TextBox)myContentPlaceHolder.FindControl("DELHISTDAYS")).Text = dt.Rows[0]["DELHISTDAYS"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("DELEVENTDAYS")).Text = dt.Rows[0]["DELEVENTDAYS"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("DELSYSLOGDAYS")).Text = dt.Rows[0]["DELSYSLOGDAYS"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("DELLOGONINFO")).Text = dt.Rows[0]["DELLOGONINFO"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("DELDEPLOYMENTLOGDAYS")).Text = dt.Rows[0]["DELDEPLOYMENTLOGDAYS"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("DELCOMPDAYS")).Text = dt.Rows[0]["DELCOMPDAYS"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("NACOMPDAYS")).Text = dt.Rows[0]["NACOMPDAYS"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("DELUptimeDays")).Text = dt.Rows[0]["DELUptimeDays"].ToString();
            ((CheckBox)myContentPlaceHolder.FindControl("DELHIST")).Checked = bool.Parse(dt.Rows[0]["DELHIST"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("REFRADCOMP")).Checked = bool.Parse(dt.Rows[0]["REFRADCOMP"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("REFRADUSERS")).Checked = bool.Parse(dt.Rows[0]["REFRADUSERS"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("DELCOMP")).Checked = bool.Parse(dt.Rows[0]["DELCOMP"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("NACOMP")).Checked = bool.Parse(dt.Rows[0]["NACOMP"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("RMADUSER")).Checked = bool.Parse(dt.Rows[0]["RMADUSER"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("RMDIUSER")).Checked = bool.Parse(dt.Rows[0]["RMDIUSER"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("MAKEACTIVE")).Checked = bool.Parse(dt.Rows[0]["MAKEACTIVE"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("chkscanevwarning")).Checked = bool.Parse(dt.Rows[0]["EVwarning"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("chkscanevinformation")).Checked = bool.Parse(dt.Rows[0]["EVinfo"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("chkscanevsuccess")).Checked = bool.Parse(dt.Rows[0]["EVsuccess"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("chkscanevfailure")).Checked = bool.Parse(dt.Rows[0]["EVfailure"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("enableProxy")).Checked = bool.Parse(dt.Rows[0]["enableProxy"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("enableProxyAuth")).Checked = bool.Parse(dt.Rows[0]["enableProxyAuth"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("enableWarrantyScanning")).Checked = bool.Parse(dt.Rows[0]["enableWarrantyScanning"].ToString());
            ((CheckBox)myContentPlaceHolder.FindControl("NACOMP")).Checked = (bool)dt.Rows[0]["NACOMP"];
            ((CheckBox)myContentPlaceHolder.FindControl("DELCOMP")).Checked = (bool)dt.Rows[0]["DELCOMP"];
            ((CheckBox)myContentPlaceHolder.FindControl("RMADCOMP")).Checked = (bool)dt.Rows[0]["RMADCOMP"];
            ((CheckBox)myContentPlaceHolder.FindControl("NAADCOMP")).Checked = (bool)dt.Rows[0]["NAADCOMP"];
            ((CheckBox)myContentPlaceHolder.FindControl("RMDICOMP")).Checked = (bool)dt.Rows[0]["RMDICOMP"];
            ((CheckBox)myContentPlaceHolder.FindControl("NADICOMP")).Checked = (bool)dt.Rows[0]["NADICOMP"];
            ((TextBox)myContentPlaceHolder.FindControl("Listenport")).Text = dt.Rows[0]["Listenport"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("ConcurrentThreads")).Text = dt.Rows[0]["ConcurrentThreads"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("IPscanThreads")).Text = dt.Rows[0]["IPscanThreads"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("MaxDeploymentThreads")).Text = dt.Rows[0]["MaxDeploymentThreads"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("proxyName")).Text = dt.Rows[0]["proxyName"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("proxyPort")).Text = dt.Rows[0]["proxyPort"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("proxyLogin")).Text = dt.Rows[0]["proxyLogin"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("proxyDomain")).Text = dt.Rows[0]["proxyDomain"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("ProxyTimeout")).Text = dt.Rows[0]["ProxyTimeout"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("delconfigurationlogdays")).Text = dt.Rows[0]["delconfigurationlogdays"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("delloginlogdays")).Text = dt.Rows[0]["delloginlogdays"].ToString();
            ((TextBox)myContentPlaceHolder.FindControl("delPerformanceCounterDays")).Text = dt.Rows[0]["delPerformanceCounterDays"].ToString();

            // Counts the other servers that already have warranty tracking on. If any exist, this
            // server's checkbox is disabled, which matches the save path clearing the flag on all
            // rows.
            int scanserverCount = (int)DB.ExecuteScalar("SELECT count(Servername) FROM tsysASServers WHERE enableWarrantyScanning=1 AND Servername<>@s", DB.NewDBParameter("@s", scanserver));
            if (scanserverCount != 0)
            {
                ((CheckBox)myContentPlaceHolder.FindControl("enableWarrantyScanning")).Enabled = false;
            }
            ((CheckBox)myContentPlaceHolder.FindControl("renamedComputerDetection")).Checked = (bool)dt.Rows[0]["renamedComputerDetection"];

            ((CheckBox)myContentPlaceHolder.FindControl("KEEPSCANLOGS")).Checked = (int)dt.Rows[0]["ScanHistoryDays"] == -1 ? false : true;
            ((CheckBox)myContentPlaceHolder.FindControl("DELETESCANLOGS")).Checked = (int)dt.Rows[0]["ScanHistoryDays"] == 0 || (int)dt.Rows[0]["ScanHistoryDays"] == -1 ? false : true;
            ((TextBox)myContentPlaceHolder.FindControl("KEEPSCANLOGSDAYS")).Text = (int)dt.Rows[0]["ScanHistoryDays"] != -1 && (int)dt.Rows[0]["ScanHistoryDays"] != 0 ? dt.Rows[0]["ScanHistoryDays"].ToString() : "60";

            // The file-encryption checkbox is filled only when there are at least two servers.
            // This mirrors the save condition, so with one server the checkbox keeps its markup
            // default.
            int count = DB.ExecuteDataset("SELECT * FROM tsysASServers ORDER BY Servername").Rows.Count;
            if (count > 1)
            {
                ((CheckBox)myContentPlaceHolder.FindControl("UseFileEncryption")).Checked = Utils.FixDbNull<bool>(DB.ExecuteScalar("SELECT UseFileEncryption FROM tsysconfig"));
            }

            // The key-hash warning is shown only while proxy authentication is on. The stored hash
            // and the live hash are compared as strings, so a DBNull column and a null int? both
            // print as "" and count as a match.
            if (bool.Parse(dt.Rows[0]["enableProxyAuth"].ToString()))
            {
                if (dt.Rows[0]["ProxyPasswordKeyHash"].ToString() != ((GARTATRO.CF.CredentialEncryption)HttpContext.Current.Application["CredentialEncryption"]).credentialEncryptionHash.ToString())
                {
                    ((Literal)myContentPlaceHolder.FindControl("proxyhash")).Text = "<span style=\"color: #ff0000;\">Proxy server password and website hashes don't match</span>";
                }
            }
            ((CheckBox)myContentPlaceHolder.FindControl("fallbackScanning")).Checked = (bool)dt.Rows[0]["DoFallbackScanning"];
        }
    }
}
