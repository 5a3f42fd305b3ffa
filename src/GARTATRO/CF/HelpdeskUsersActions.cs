/*
 * Serves the requests of the helpdesk user configuration page. Load reads the request's action
 * parameter, applies the permission gate and hands off to one private handler per action. The
 * handlers cover teams, clients, agents, user roles and their members, CSV and directory imports,
 * and profile pictures, and each reads its inputs straight from HttpContext.Current.Request. Most
 * write through DB, then refresh the matching cache controller (TeamController, ClientController,
 * AgentController, WebroleController) and add an entry through LoggingController. Results usually
 * go back as JSON from a JsReturnObject, with Error and Emsg set on failure; a few handlers answer
 * with plain text, an HTTP 500 or a JPEG. Picture handling shares one temporary file per user,
 * <current user id>(temp).jpg under helpdesk/pictures: UploadHDUserImage writes it, TempUserPic
 * previews it, and AddClient and EditClientData move it into place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Net.Mail;
using System.Threading;
using System.Security.Cryptography;
using System.IO;
using GARTATRO.Exceptions;
using GARTATRO.Controllers;
using System.Web.UI;
using GARTATRO.Models;
using GARTATRO.WS;
using GARTATRO.WS.Exclude;
using GARTATRO.Enums;
using System.Web.SessionState;
using System.Web.Security;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Management;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.Data.Odbc;

namespace GARTATRO.CF
{
    /// <summary>
    /// All handlers are static and work on HttpContext.Current, and most cast the current Handler
    /// to Page, so they only run inside a page request; the constructor does nothing.
    /// </summary>
    public class HelpdeskUsersActions
    {
        public HelpdeskUsersActions()
        {
        }

        /// <summary>
        /// Entry point for the page. data and userdoms are passed by reference so that the GET
        /// views of addadclients, addlocalclients, oldwebroles and changemembers can return
        /// DataTables for binding; every other action leaves them as they are and writes its own
        /// response. An unknown or missing action reaches the default branch and does nothing.
        /// </summary>
        public static void Load(object obj, EventArgs e, ref DataTable data, ref DataTable userdoms)
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;

            // Every action other than uploadhduserimage, tempuserpic and addclient needs
            // EditConfiguration, and CheckRoleRedirect deals with a refusal. For those three, an
            // agent holding both PerformTicketActions and AlterClient passes straight through.
            // Anyone else is checked for EditConfiguration only when the action is addclient; the
            // two picture actions go on without a further check.
            if (context.Request["action"] != "uploadhduserimage" && context.Request["action"] != "tempuserpic" && context.Request["action"] != "addclient")
            {
                User.Current().CheckRoleRedirect(Permission.EditConfiguration);
            }
            else if (!User.Current().IsAgent() || !User.Current().IsInRole(Permission.PerformTicketActions) || !User.Current().IsInRole(Permission.AlterClient))
            {
                if(context.Request["action"] == "addclient")
                    User.Current().CheckRoleRedirect(Permission.EditConfiguration);
            }

            // Branches guarded by IsPostBack run their handler only on a post-back; on a plain GET
            // the page renders itself. addadclients and addlocalclients use both paths: a GET
            // fills the tables the page lists, and a post-back runs the parameterless ADClients,
            // which adds the selected accounts and itself branches on the action to tell local
            // from directory accounts.
            switch (context.Request["action"])
            {
                case "validateemailrequest": MergeClients(); break;
                case "deleteemailrequest": DeleteEmailVerification(); break;

                case "tblteams":    EditTeam(); break;
                case "teamcolor":   EditTeamColor(); break;
                case "addteam":     if(page.IsPostBack) AddTeam(); break;
                case "delteam":     DeleteTeam(); break;
                case "alterteamstypes": if(page.IsPostBack) AlterTeamTypes(); break;
                
                case "tblclients":  EditClient(); break;
                case "addclient": if (page.IsPostBack) AddClient(); break;
                case "addadclients":    if(!page.IsPostBack) ADClients(ref data, ref userdoms); else ADClients(); break;
                case "addlocalclients": if(!page.IsPostBack) LocalUsers(ref data); else ADClients(); break;
                case "delclient":   DeleteClient(); break;
                case "editclientdata":    if (page.IsPostBack) EditClientData(); break;

                case "tblusers":    EditAgent(); break;
                case "changeteams": if (page.IsPostBack) EditAgentTeam(); break;
                case "delagent":    DeleteAgent(); break;
                case "agentactivity": ChangeAgentActivity(); break;
                case "SELECTtblusers": ChangeUserRole(); break;
                case "copyfromagent": if (page.IsPostBack) CopyFromAgent(); break;
                case "transferfromagent": if (page.IsPostBack) TransferFromAgent(); break;
                case "changeuserrole":  ChangeUserFunction(); break;
                case "lastagent":   GetLastAddedAgent(); break;
                case "lastteam":    GetLastAddedTeam(); break;
                case "showadusers": ShowADUsers(); break;
                // The EditConfiguration test is repeated on top of the gate; without the
                // permission the handler is skipped and the response stays empty.
                case "addcsvusers": if (User.Current().IsInRole(Permission.EditConfiguration)) AddCSVUsers(); break;

                case "selectteams": if (page.IsPostBack) SelectTeams(); break;
                case "deluser": DelUser(); break;

                // Loads tsysWebRoles into data for the page to show; no JSON is written for this
                // action.
                case "oldwebroles": data = DB.ExecuteDataset("SELECT * FROM tsysWebRoles"); break;
                case "addpermission": if (page.IsPostBack) AddPermission(); break;
                case "delpermission": DeletePermission(); break;
                case "changepermission": if (page.IsPostBack) ChangePermission(); break;
                case "tblpermissions": PermissionName(); break;
                case "defaultpermission": if (!page.IsPostBack) SetDefaultPermission(); break;
                // A post-back saves the posted member list. A GET loads the current members of the
                // role given by id, sorted by member name, into data.
                case "changemembers":
                    if (page.IsPostBack)
                    {
                        ChangeMembers();
                    }
                    else
                    {
                        data = DB.ExecuteDataset("SELECT MemberID, Member FROM tsysRoleMembers WHERE RoleID = @roleid ORDER BY Member", DB.NewDBParameter("@roleid", context.Request["id"]));
                    }
                    break;

                case "uploadhduserimage": if (page.IsPostBack) UploadHDUserImage(); break;
                case "tempuserpic": TempUserPic(); break;
                
                default: break;
            }
            #endregion
        }

        /// <summary>
        /// Inline rename of a team. teamid and the new name come from the request, and the old name
        /// used in the log is the client's originalvalue rather than a database read. The response
        /// always holds exactly one row: the new value on success, originalvalue on failure.
        /// </summary>
        private static void EditTeam()
        {
            #region Version 5.0

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            // JsReturnObject collects the response rows and flags; GetJson at the end serializes
            // it whether or not an error occurred.
            JsReturnObject ret = new JsReturnObject();
            try
            {
                // int.Parse throws on a missing or non-numeric teamid; inside the try this becomes
                // a logged error response.
                int teamid = int.Parse(context.Request["teamid"]);
                string oldName = context.Request["originalvalue"];
                string newName = context.Request["value"];
                DB.ExecuteNonQuery("UPDATE htblteams SET teamname=@p1 WHERE teamid=@p2", DB.NewDBParameter("@p1", newName), DB.NewDBParameter("@p2", teamid));
                ret.AddedRows.Add(new string[] { context.Request["value"] });

                // The team cache entry is refreshed only after the row is written, so a failed
                // update leaves the cache unchanged.
                TeamController.UpdateTeam(teamid);

                LoggingController.InsertLogItem(LogTypes.Edit, "Altered teamname of helpdesk team '" + oldName + "'. (Helpdesk teams)", oldName, newName, User.Current());
            }
            catch (Exception ex)
            {
                // The comparison is on the exact type, so only a CustomException itself counts as
                // an expected, user-facing error and stays out of the error log; every other
                // exception, subclasses of CustomException included, goes to ErrorLogging. The
                // handlers below repeat this pattern.
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Sets the color of team id to the posted color string. The old color and the team name
        /// are read before the update so the log can show old and new values, and the response row
        /// holds the team name followed by the new color.
        /// </summary>
        private static void EditTeamColor()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            // The id is parsed outside the try, so a missing or non-numeric id leaves this handler
            // as an exception instead of a JSON error.
            int teamid = int.Parse(context.Request["id"]);
            JsReturnObject ret = new JsReturnObject();
            string newValue = context.Request["color"];
            Page page = (Page)HttpContext.Current.Handler;
            try
            {

                string oldValue = (string)DB.ExecuteScalar("Select color from htblteams where teamid=@p2", DB.NewDBParameter("@p2", teamid));
                string teamName = DB.ExecuteScalar("SELECT teamname FROM htblteams WHERE teamid = @p1", DB.NewDBParameter("@p1", teamid)).ToString();
                DB.ExecuteNonQuery("UPDATE htblteams SET color=@p1 WHERE teamid=@p2", DB.NewDBParameter("@p1", newValue), DB.NewDBParameter("@p2", teamid));
                ret.AddedRows.Add(new string[] { teamName, newValue });

                TeamController.UpdateTeam(teamid);

                LoggingController.InsertLogItem(LogTypes.Edit, "Altered color for team: '" + teamName + "'. (Helpdesk teams)", oldValue, newValue, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
            }
            // Clearing the buffered response first ensures the JSON is the only content sent back.
            page.Response.Clear();
            page.Response.Write(ret.GetJson());
            #endregion
        }

        /// <summary>
        /// Creates a team from teamname and color and links it to the ticket types in typeids.
        /// Nothing is created unless the name is non-empty and General.ValidChecksum accepts chksm
        /// for it; otherwise the answer is an empty success with no rows. The added row holds, in
        /// order, the name, the new id, a color picker input, the linked type names and a
        /// translation link.
        /// </summary>
        private static void AddTeam()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            string name;
            string typeids;
            JsReturnObject ret = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                name = context.Request["teamname"];
                string color = context.Request["color"];
                typeids = "";
                int teamid;
                // The checksum is computed over the team name alone.
                if (name != "" && General.ValidChecksum(context.Request["chksm"], name))
                {
                    DB.ExecuteInsert("INSERT INTO htblteams(teamname, color) VALUES(@p1,@p2)", out teamid, DB.NewDBParameter("@p1", name), DB.NewDBParameter("@p2", color));
                    // typeids is a comma-separated list of ticket type ids such as "3,7", each
                    // parsed with int.Parse; a non-numeric entry throws at this point, while the
                    // team row inserted just before is kept.
                    if (string.IsNullOrWhiteSpace(context.Request["typeids"]) == false)
                    {
                        foreach (int id in context.Request["typeids"].Split(',').Select(int.Parse).ToList())
                        {
                            // Reads the type name for the response; Rows[0] throws when the id
                            // matches no ticket type.
                            string typename = DB.ExecuteDataset("SELECT typename FROM htbltickettypes WHERE tickettypeid=@p1", DB.NewDBParameter("@p1", id)).Rows[0][0].ToString();
                            // Builds the display list: ids 3 and 7 with names A and B give "A, B".
                            if (typeids != "") typeids += ", ";
                            typeids += typename;
                            DB.ExecuteNonQuery("INSERT htbltickettypeteams (teamid,tickettypeid) VALUES (@p1,@p2)", DB.NewDBParameter("@p1", teamid), DB.NewDBParameter("@p2", id));
                            // Each linked ticket type's cache entry is refreshed besides the
                            // team's, since the new link belongs to both.
                            TicketTypeController.UpdateTicketType(id);
                        }
                    }
                    
                    string[] row = { name, teamid.ToString(), "<input type=\"text\" data-type=\"teamcolor\" data-id=\"" + teamid + "\" class=\"colorSelect stylish\" style=\"background-color: " + color + "\"/>", typeids, "<a href=\"#\" class=\"alteritemlanguages\" data-type=\"agentteam\" data-id=\"" + teamid + "\"><img alt=\"lang\" src=\"" + General.PathPrefix() + "images/translate.png\" /></a>" };

                    ret.AddedRows.Add(row);

                    TeamController.UpdateTeam(teamid);

                    LoggingController.InsertLogItem(LogTypes.Add, "Added new helpdesk team: '" + name + "'. (Helpdesk teams)", name, User.Current());
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());
            #endregion
        }

        /// <summary>
        /// Deletes a team only when nothing refers to it any more: an agent membership, a linked
        /// ticket type or a ticket linked to the team each raise a CustomException whose message
        /// reaches the user. After the team row, its htblassignexclusions rows of type 2 and its
        /// htblcustomticketfilteritems of type 3 are removed, both matched on the team id.
        /// </summary>
        private static void DeleteTeam()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            // Parsed outside the try, so a bad teamid escapes as an exception instead of producing
            // JSON.
            int teamid = int.Parse(context.Request["teamid"]);
            JsReturnObject ret = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                string teamname = (string)DB.ExecuteScalar("Select teamname from htblteams where teamid=@p1", DB.NewDBParameter("@p1", teamid));
                if (DB.ExecuteDataset("SELECT agentid FROM htblagentteam WHERE teamid=@p1", DB.NewDBParameter("@p1", teamid)).Rows.Count > 0)
                {
                    throw new CustomException("This team still has some agents.", "");
                }
                if (DB.ExecuteDataset("SELECT tickettypeid FROM htbltickettypeteams WHERE teamid = @p1", DB.NewDBParameter("@p1", teamid)).Rows.Count > 0)
                {
                    throw new CustomException("This team still has some linked ticket types.", "");
                }
                if (DB.ExecuteDataset("SELECT ticketid FROM htblticketteam WHERE teamid = @teamid", DB.NewDBParameter("@teamid", teamid)).Rows.Count > 0)
                {
                    throw new CustomException("This team still has some tickets.", "");
                }
                DB.ExecuteNonQuery("DELETE FROM htblteams WHERE teamid=@p1", DB.NewDBParameter("@p1", teamid));
                DB.ExecuteNonQuery("DELETE FROM htblassignexclusions WHERE typeid=@p1 AND type=2", DB.NewDBParameter("@p1", teamid));
                DB.ExecuteNonQuery("DELETE FROM htblcustomticketfilteritems WHERE type = 3 AND itemid = @p1", DB.NewDBParameter("@p1", teamid));
                ret.AddedRows.Add(new string[] { "ok" });

                // The cache entry is removed only after all database deletes succeeded.
                TeamController.DeleteTeam(teamid);

                LoggingController.InsertLogItem(LogTypes.Remove, "Deleted team: '" + teamname + "'. (Helpdesk teams)", teamname, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());
            #endregion
        }

        /// <summary>
        /// Replaces the whole set of ticket types linked to team id with the comma-separated
        /// typeids: every existing link is deleted first, then one row is inserted per id. The
        /// response holds two rows, the type names joined with ", " and the ids joined with ",",
        /// for example "A, B" and "3,7".
        /// </summary>
        private static void AlterTeamTypes()
        {
            #region Version 5.0

            JsReturnObject ret = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            int teamid = int.Parse(context.Request["id"]);
            // Splitting an empty string yields one empty element, which the test below reads as no
            // types, so an empty typeids clears every link. A missing typeids throws here, outside
            // the try.
            string[] typeids = context.Request["typeids"].Split(',');
            string typenames = "", typeidss = "";
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                DB.ExecuteNonQuery("DELETE FROM htbltickettypeteams WHERE teamid=@p1", DB.NewDBParameter("@p1", teamid));
                
                if (typeids[0] != "")
                {
                    foreach (string id in typeids)
                    {
                        // The id strings are handed to the query unparsed; a lookup that finds no
                        // type throws on Rows[0].
                        string typename = DB.ExecuteDataset("SELECT typename FROM htbltickettypes WHERE tickettypeid=@p1", DB.NewDBParameter("@p1", id)).Rows[0][0].ToString();
                        if (typenames != "")
                        {
                            typenames += ", ";
                        }
                        if (typeidss != "")
                        {
                            typeidss += ",";
                        }
                        typenames += typename;
                        typeidss += id;
                        DB.ExecuteNonQuery("INSERT htbltickettypeteams (teamid,tickettypeid) VALUES (@p1,@p2)", DB.NewDBParameter("@p1", teamid), DB.NewDBParameter("@p2", id));
                    }
                }

                ret.AddedRows.Add(new string[] { typenames });
                ret.AddedRows.Add(new string[] { typeidss });

                TeamController.UpdateTeam(teamid);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Inline edit of one column of a client row. The column is never named directly: it is the
        /// first of name, email and img that is absent from the request, so a request carrying name
        /// and img but no email edits the email. The new value comes from value, and the client
        /// cache entry is refreshed after the update.
        /// </summary>
        private static void EditClient()
        {
            #region Version 5.0

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            string newValue;
            try
            {
                int userid = int.Parse(context.Request["userid"]);
                string leftOver = "";
                // The order of the tests matters: name is tested first, so a request lacking both
                // name and email edits the name.
                if (context.Request["name"] == null)
                {
                    leftOver = "name";
                }
                else if (context.Request["email"] == null)
                {
                    leftOver = "email";
                }
                else if (context.Request["img"] == null)
                {
                    leftOver = "img";
                }

                newValue = context.Request["value"];

                // An emptied email is replaced by the address of the matching tblADusers row,
                // joined on username and domain. A client with no directory record gets a plain
                // Exception, which, not being a CustomException, is also written to the error log.
                if (leftOver == "email" && newValue == "")
                {
                    DataTable dt = DB.ExecuteDataset(@"SELECT tblADusers.Email FROM tblADusers INNER JOIN htblusers ON htblusers.username = tblADusers.Username AND htblusers.userdomain = tblADusers.Userdomain
                                                        WHERE htblusers.userid = @p1", DB.NewDBParameter("@p1", userid));
                    if (dt.Rows.Count > 0)
                    {
                        newValue = dt.Rows[0][0].ToString();
                    }
                    else
                    {
                        throw new Exception("E-mail must be filled in.");
                    }
                }

                // The uniqueness test excludes the edited user itself, so saving an unchanged
                // address passes.
                if (leftOver == "email" && newValue != "" && DB.ExecuteDataset("SELECT userid FROM htblusers WHERE userid <> @p1 AND email = @p2", DB.NewDBParameter("@p1", userid), DB.NewDBParameter("@p2", newValue)).Rows.Count > 0)
                {
                    throw new CustomException("This email is already in use!", "");
                }

                // An address used by any helpdesk email account in htblemailaccounts is refused
                // too, so no client shares an address with one.
                if (leftOver == "email" && newValue != "" && DB.ExecuteDataset("SELECT accountid FROM htblemailaccounts WHERE address = @address", DB.NewDBParameter("@address", newValue)).Rows.Count > 0)
                {
                    throw new CustomException("This email is already used for a helpdesk email account (" + newValue + ")!", "");
                }

                // leftOver only ever holds one of the literal column names picked above, never
                // text from the request.
                DB.ExecuteNonQuery("UPDATE htblUsers SET " + leftOver + "=@p1 WHERE userid=@p2", DB.NewDBParameter("@p1", newValue), DB.NewDBParameter("@p2", userid));
                // The echoed value is the raw request value, so when an empty email was filled
                // from the directory the response still carries the empty string.
                ret.AddedRows.Add(new string[] { context.Request["value"] });

                ClientController.UpdateClient(userid);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });

            }
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Creates a standalone client from the posted form fields, using the system's default
        /// language. Nothing happens unless name is non-empty and chksm is valid for name followed
        /// by email. The email must not belong to a helpdesk user, to a directory account joined to
        /// one, or to a helpdesk email account. A picture the current user uploaded beforehand is
        /// then moved into place under the new user's id.
        /// </summary>
        private static void AddClient()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            string name;
            string email;
            JsReturnObject ret = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                int userid;
                name = context.Request["name"];
                email = context.Request["email"];
                string description = context.Request["description"];
                string address = context.Request["address"];
                string telephone = context.Request["telephone"];
                string mobile = context.Request["mobile"];
                string fax = context.Request["fax"];
                string company = context.Request["company"];
                string department = context.Request["department"];
                string info = context.Request["info"];
                int defaultLanguage = TranslationController.GetDefaultLanguage().Id;
                // The checksum covers name and email concatenated: name "A" with email "b@c" is
                // checked as "Ab@c".
                if (name != "" && General.ValidChecksum(context.Request["chksm"], name + email))
                {
                    // The LEFT JOIN also matches users whose directory record carries this email,
                    // so an address held only in tblADusers counts as already in use.
                    if (DB.ExecuteDataset("SELECT * FROM htblusers LEFT JOIN tblADusers ON htblusers.userdomain = tblADusers.Userdomain AND htblusers.username = tblADusers.Username WHERE htblusers.email = @email OR tblADusers.Email = @email", DB.NewDBParameter("@email", email)).Rows.Count != 0)
                    {
                        throw new CustomException("This email is already in use!", "");
                    }

                    if (DB.ExecuteDataset("SELECT accountid FROM htblemailaccounts WHERE address = @address", DB.NewDBParameter("@address", email)).Rows.Count > 0)
                    {
                        throw new CustomException("This email is already used for a helpdesk email account!", "");
                    }

                    DB.ExecuteInsert("INSERT INTO htblUsers(name, email, description, address, telephone, mobile, fax, company, department, info, language) VALUES(@p1,@p3,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13)",
                        out userid,
                        DB.NewDBParameter("@p1", name),
                        DB.NewDBParameter("@p3", email),
                        DB.NewDBParameter("@p5", description),
                        DB.NewDBParameter("@p6", address),
                        DB.NewDBParameter("@p7", telephone),
                        DB.NewDBParameter("@p8", mobile),
                        DB.NewDBParameter("@p9", fax),
                        DB.NewDBParameter("@p10", company),
                        DB.NewDBParameter("@p11", department),
                        DB.NewDBParameter("@p12", info),
                        DB.NewDBParameter("@p13", defaultLanguage));

                    // Thirteen cells: the new id, the HTML-encoded name and email, then ten empty
                    // strings for the table's remaining columns.
                    string[] row = { userid.ToString(), HttpUtility.HtmlEncode(name), HttpUtility.HtmlEncode(email), "", "", "", "", "", "", "", "", "", "" };

                    // The temporary picture carries the current user's id, as UploadHDUserImage
                    // names it, and is copied to <new user id>.jpg before the temp file is
                    // deleted. When nothing was uploaded the copy throws and the empty catch lets
                    // the client be created without a picture.
                    try
                    {
                        string fn = context.Server.MapPath("~/helpdesk/pictures\\" + userid + ".jpg");
                        string fn2 = context.Server.MapPath("~/helpdesk/pictures\\" + User.Current().UserID + "(temp).jpg");

                        System.IO.File.Copy(fn2, fn, true);
                        System.IO.File.Delete(fn2);
                    }
                    catch
                    {

                    }

                    ret.AddedRows.Add(row);

                    ClientController.UpdateClient(userid);
                    // The thumbnail is reset with an empty domain and username because the
                    // inserted row sets neither.
                    ThumbImage.ResetUserImage("", "", userid);

                    LoggingController.InsertLogItem(LogTypes.Add, "Added user: '" + name + "'. (Users)", name, User.Current());
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }

                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Deletes a client that has no tickets as sender and no history entries; either one stops
        /// it with a message. Failures are answered with HTTP 500 and the bare message instead of
        /// JSON, and success writes nothing, so the caller gets an empty 200 response. The picture
        /// file is deleted last and a missing file is ignored.
        /// </summary>
        private static void DeleteClient()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;
            int userid = int.Parse(context.Request["userid"]);
            try
            {
                // count always returns exactly one row, so Rows[0][0] exists even for an unknown
                // user id, which passes both checks with 0.
                if (int.Parse(DB.ExecuteDataset("SELECT count(ticketid) FROM htblticket WHERE fromuserid=@p1", DB.NewDBParameter("@p1", userid)).Rows[0][0].ToString()) > 0)
                {
                    throw new CustomException("This client still has some tickets.", "");
                }
                if (int.Parse(DB.ExecuteDataset("SELECT count(ticketid) FROM htblhistory WHERE userid=@p1", DB.NewDBParameter("@p1", userid)).Rows[0][0].ToString()) > 0)
                {
                    throw new CustomException("Can't delete a client with history.", "");
                }
                DB.ExecuteNonQuery("DELETE FROM htblUsers WHERE userid=@p1", DB.NewDBParameter("@p1", userid));

                ClientController.DeleteClient(userid);
                DB.ExecuteNonQuery("DELETE htblemailverification WHERE userid = @userid", DB.NewDBParameter("@userid", userid));
                try
                {
                    System.IO.File.Delete(context.Server.MapPath("~/helpdesk/pictures\\" + userid + ".jpg"));
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(ex.Message);
            }

            #endregion
        }

        /// <summary>
        /// Inline edit of an agent row, choosing the column exactly as EditClient does: the first
        /// of name, email and img missing from the request. Unlike EditClient, an empty email is
        /// stored as it is with no directory fallback, and the log entry does not name the agent.
        /// </summary>
        private static void EditAgent()
        {
            #region Version 5.0

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            try
            {
                int userid = int.Parse(context.Request["userid"]);
                string leftOver = "";
                if (context.Request["name"] == null)
                {
                    leftOver = "name";
                }
                else if (context.Request["email"] == null)
                {
                    leftOver = "email";
                }
                else if (context.Request["img"] == null)
                {
                    leftOver = "img";
                }
                // A missing value key makes ToString throw a NullReferenceException before any
                // check, which ends in the logged error path.
                if (leftOver == "email" && context.Request["value"].ToString() != "" && DB.ExecuteDataset("SELECT userid FROM htblusers WHERE userid <> @p1 AND email = @p2", DB.NewDBParameter("@p1", userid), DB.NewDBParameter("@p2", context.Request["value"])).Rows.Count > 0)
                {
                    throw new CustomException("This email is already in use!", "");
                }

                if (leftOver == "email" && context.Request["value"].ToString() != "" && DB.ExecuteDataset("SELECT accountid FROM htblemailaccounts WHERE address = @address", DB.NewDBParameter("@address", context.Request["value"])).Rows.Count > 0)
                {
                    throw new CustomException("This email is already used for a helpdesk email account!", "");
                }

                DB.ExecuteNonQuery("UPDATE htblUsers SET " + leftOver + "=@p1 WHERE userid=@p2", DB.NewDBParameter("@p1", context.Request["value"]), DB.NewDBParameter("@p2", userid));
                ret.AddedRows.Add(new string[] { context.Request["value"] });

                ClientController.UpdateClient(userid);

                LoggingController.InsertLogItem(LogTypes.Edit, "Altered agent. (Users)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Write(ret.GetJson());

            #endregion
        }


        /// <summary>
        /// Replaces the teams and team-leader roles of the agent that belongs to user id, then
        /// returns an HTML list of the agent's teams for the table row. teams and leaders are
        /// comma-separated team ids with empty entries dropped, so "3,,7" becomes [3, 7]. An active
        /// agent must keep at least one team; an inactive one may be left with none.
        /// </summary>
        private static void EditAgentTeam()
        {
            #region Version 5.0

            JsReturnObject ret = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            int agentid;
            try
            {
                int userid = int.Parse(context.Request["id"]);
                // Rows[0] throws when the user has no agent row, so this only works for agents.
                DataTable dt = DB.ExecuteDataset("SELECT agentid, active FROM htblagents WHERE userid = @p1", DB.NewDBParameter("@p1", userid));
                agentid = int.Parse(dt.Rows[0]["agentid"].ToString());
                // userid2 is read back from the agent row and belongs to the same user as userid;
                // it only serves to fetch the name for the log.
                int userid2 = int.Parse(DB.ExecuteScalar("SELECT userid FROM htblagents WHERE agentid = @p2", DB.NewDBParameter("@p2", agentid)).ToString());
                string username = Utils.FixDbNull<string>(DB.ExecuteScalar("Select name from htblUsers  where userid = @userid", DB.NewDBParameter("@userid", userid2)));
                
                List<int> teams = context.Request["teams"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                // Both teams and leaders must be present in the request, even when empty; a
                // missing key makes Split throw.
                List<int> leaders = context.Request["leaders"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

                if ((bool)dt.Rows[0]["active"] && teams.Count == 0)
                {
                    throw new CustomException("Agents need to belong to at least one team.", "");
                }

                // The team list shown afterwards is read back from htblagentteam rather than taken
                // from the request.
                AgentController.AlterAgentTeams(agentid, teams, leaders);

                // Grouping by team yields one row per team even when htblagentteam holds several
                // rows for it, and MAX(webroleid) takes the highest role among them.
                DataTable teamDT = DB.ExecuteDataset(@"SELECT htblagentteam.agentid, htblagentteam.teamid, MAX(htblagentteam.webroleid) AS WRI, htblteams.teamname, htblteams.color
                                                FROM htblagentteam JOIN htblteams ON htblagentteam.teamid = htblteams.teamid
                                                WHERE (htblagentteam.agentid = @p1) GROUP BY htblagentteam.teamid, htblteams.teamname, htblteams.color, htblagentteam.agentid", DB.NewDBParameter("@p1", agentid));
                string teamstr = "";
                foreach (DataRow row in teamDT.Rows)
                {
                    if (teamstr != "")
                    {
                        teamstr += "<li style=\"float: left; color: black;\">,&nbsp;</li>";
                    }

                    // Each team becomes a small swatch in the team color followed by its
                    // HTML-encoded name, with comma items between teams. When the grouped
                    // webroleid is 2 the swatch holds a crown image, otherwise two dots. Only the
                    // team name is encoded; the color is written as stored.
                    teamstr += "<li style=\"float: left; font-size: 6px; width: 12px; height: 12px; border-radius: 1px; background-color: " + row["color"] + "; color: " + row["color"] + "; margin-top: 1px;\">" + (row["WRI"].ToString() == "2" ? "<img style=\"float: left; margin-left: -1px;\" src=\"" + General.PathPrefix() + "images/crown.png\" alt=\"\" align=\"absbottom\"/>&nbsp;" : "..") + "</li>";
                    teamstr += "<li style=\"float: left; color: black; margin-left: 1px;\">" + HttpUtility.HtmlEncode(row["teamname"]) + "</li>";
                }
                // An agent left without teams, possible only when inactive, is shown as None.
                if (teamDT.Rows.Count == 0)
                {
                    teamstr = "<span>None</span>";
                }
                teamstr += "<br/>";

                ret.AddedRows.Add(new string[] { "<ul style=\"list-style: none; padding: 0px; margin: 0px;\">" + teamstr + "</ul>" });

                LoggingController.InsertLogItem(LogTypes.Edit, "Altered teams for agent: '" + username + "'. (Users)", username, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
            }

            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Deletes the user row of the agent belonging to user id, refusing while the agent has
        /// tickets or the user has history entries. Success writes the user id as plain text;
        /// failure sets HTTP 500 and writes the message. The agent's type 1 assignment exclusions
        /// are removed before the agent is dropped from the cache.
        /// </summary>
        private static void DeleteAgent()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;
            int userid = int.Parse(context.Request["userid"]);
            try
            {
                // Rows[0] throws for a user without an agent row, which the catch reports as a
                // 500.
                int agentid = int.Parse(DB.ExecuteDataset("SELECT agentid FROM htblagents WHERE userid=@p1", DB.NewDBParameter("@p1", userid)).Rows[0][0].ToString());

                if (int.Parse(DB.ExecuteDataset("SELECT count(ticketid) FROM htblticket WHERE agentid=@p1", DB.NewDBParameter("@p1", agentid)).Rows[0][0].ToString()) > 0)
                {
                    throw new CustomException("This agent still has some tickets.", "");
                }
                if (int.Parse(DB.ExecuteDataset("SELECT count(ticketid) FROM htblhistory WHERE userid=@p1", DB.NewDBParameter("@p1", userid)).Rows[0][0].ToString()) > 0)
                {
                    throw new CustomException("Can't delete an agent with history.", "");
                }
                DB.ExecuteNonQuery("DELETE FROM htblUsers WHERE userid=@p1", DB.NewDBParameter("@p1", userid));
                DB.ExecuteNonQuery("DELETE FROM htblassignexclusions WHERE typeid=@p1 AND type=1", DB.NewDBParameter("@p1", agentid));

                // The id is written before the cache update and the log entry; if either of those
                // throws, the 500 status is set and the message is appended after the id.
                page.Response.Clear();
                page.Response.Write(userid);

                AgentController.DeleteAgent(agentid);

                LoggingController.InsertLogItem(LogTypes.Remove, "Deleted agent. (Users)", User.Current());
            }
            catch (Exception ex)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(ex.Message);
            }

            #endregion
        }

        /// <summary>
        /// Switches the agent of user id between active and inactive. Deactivation is refused while
        /// the agent is some ticket type's default agent or the target of a dispatching rule
        /// action; activation is refused when no license is left or the agent has no team. When the
        /// agent belongs to the signed-in user, that user's object and session are updated as well.
        /// </summary>
        private static void ChangeAgentActivity()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            int agentid;
            // Anything other than exactly "1", a missing value included, means deactivate.
            bool active = context.Request["active"] == "1" ? true : false;
            DataTable dt;
            string tempres;
            Page page = (Page)HttpContext.Current.Handler;
            License license = (License)CacheController.GetFromCache(CacheItem.License);
            JsReturnObject ret = new JsReturnObject();
            // Parsed outside the try, so a bad id leaves the handler as an exception.
            int userid = int.Parse(context.Request["id"]);
            try
            {
                DataTable userData = DB.ExecuteDataset("SELECT htblusers.username, htblusers.userdomain, htblagents.agentid FROM htblusers INNER JOIN htblagents ON htblagents.userid = htblusers.userid WHERE htblusers.userid = @p1", DB.NewDBParameter("@p1", userid));
                int amountOfLicenses = license.LicensedAgents;
                // Rows[0] throws when the user is not an agent, and the direct int cast expects
                // agentid to come back as an integer.
                agentid = (int)userData.Rows[0]["agentid"];

                //agent to user; check dependencies
                if (!active)
                {
                    List<string> configobjectsdependencies = new List<string>();

                    // Collects the names of ticket types that use this agent as their default
                    // agent, joined with ", ", into one dependency line.
                    dt = DB.ExecuteDataset("SELECT typename FROM htbltickettypes WHERE agentid = @p1", DB.NewDBParameter("@p1", agentid));
                    if (dt.Rows.Count > 0)
                    {
                        tempres = "";
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (tempres != "")
                            {
                                tempres += ", ";
                            }

                            tempres += dr[0];
                        }
                        configobjectsdependencies.Add("Default agent of ticket types: " + tempres + ".");
                    }

                    // Rule actions of type 5 whose typeid is this agent count as a dependency as
                    // well.
                    dt = DB.ExecuteDataset("SELECT htblspecialrules.name FROM htblspecialrulesactions JOIN htblspecialrules on htblspecialrules.ruleid = htblspecialrulesactions.ruleid WHERE type = 5 AND typeid = @p1", DB.NewDBParameter("@p1", userData.Rows[0]["agentid"]));
                    if (dt.Rows.Count > 0)
                    {
                        tempres = "";
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (tempres != "")
                            {
                                tempres += ", ";
                            }
                            tempres += dr[0];
                        }
                        configobjectsdependencies.Add("Linked to ticket dispatching rules: " + tempres + ".");
                    }
                    // All dependencies are reported together, as an HTML paragraph and list inside
                    // one CustomException, so every blocker is shown at once.
                    if (configobjectsdependencies.Count > 0)
                    {
                        string dependencies =
                            "<p>This agent is still linked to the following configurated options:</p><ul>";

                        foreach (string t in configobjectsdependencies)
                        {
                            dependencies += "<li>" + t + "</li>";
                        }
                        dependencies += "</ul>";
                        throw new CustomException(dependencies, "");
                    }
                }

                //do not check whether we have enough licenses left if we are still busy evaluating
                if (license.AgentTrial == false)
                {
                    //user to new agent; check licenses
                    int amountofactiveagents = (int)DB.ExecuteScalar("SELECT COUNT(agentid) FROM htblagents INNER JOIN htblusers ON htblusers.userid = htblagents.userid WHERE (active = 1) AND htblusers.userid > 0");
                    // Only activation is checked, against active agents with a positive user id.
                    // Example: 5 licensed agents and 5 active gives 5 <= 5, so activation is
                    // refused; with 4 active it goes ahead. In a trial the check is skipped.
                    if (active && amountOfLicenses <= amountofactiveagents)
                    {
                        throw new CustomException("You do not have enough licenses to activate another agent.", "");
                    }
                }

                //user to new agent; every agent must belong to at least one team
                if (active && DB.ExecuteDataset("SELECT teamid FROM htblagentteam WHERE agentid = @p1", DB.NewDBParameter("@p1", agentid)).Rows.Count == 0)
                {
                    throw new CustomException("Agents need to belong to at least one team.", "");
                }

                // The previous active flag is read before EnableAgent or DisableAgent so the log
                // records old and new values.
                bool oldVal = (bool)DB.ExecuteScalar("Select active from htblAgents where userid = @userid", DB.NewDBParameter("@userid", userid));
                string username = Utils.FixDbNull<string>(DB.ExecuteScalar("Select name from htblUsers  where userid = @userid", DB.NewDBParameter("@userid", userid)));

                if (active)
                {
                    AgentController.EnableAgent(agentid);
                }
                else
                {
                    AgentController.DisableAgent(agentid, false);
                }

                LoggingController.InsertLogItem(LogTypes.Edit, "Altered 'Active' checkbox in Users table, row '" + username + "'.", oldVal, Convert.ToBoolean(active), User.Current(), "checkbox");

                // The id is compared as text. Only when the changed agent belongs to the signed-in
                // user are that user's AgentID, Inactive flag and session entries brought in line.
                if (User.Current().UserID.ToString() == context.Request["id"])
                {
                    if (active)
                    {
                        User.Current().AgentID = agentid;
                        // When the agent has no htblagentconfig row, one is inserted with every
                        // notification flag at 0, and a placeholder row is added to the table kept
                        // in the session.
                        dt = DB.ExecuteDataset("SELECT * FROM htblagentconfig WHERE agentid = @p1", DB.NewDBParameter("@p1", User.Current().AgentID));
                        if (dt.Rows.Count == 0)
                        {
                            DB.ExecuteNonQuery("INSERT htblagentconfig ([agentid],[emailonassigned],[emailonagentupdate],[emailonclientupdate],[emailonstatechange],[emailonmyupdate],[emailoncreation]) VALUES (@p1,0,0,0,0,0,0)", DB.NewDBParameter("@p1", User.Current().AgentID));
                            dt.Rows.Add(dt.NewRow());
                            foreach (DataColumn dc in dt.Columns)
                            {
                                dt.Rows[0][dc.ColumnName] = 1;
                            }
                        }
                        // The session's agentconfig and custom filters are reloaded for the user's
                        // following requests.
                        context.Session["agentconfig"] = dt;
                        HelpdeskActions2.SetCustomFiltersInSession(false);
                    }
                    else
                    {
                        User.Current().AgentID = 0;
                        // On deactivation the user's saved custom filters are deleted from the
                        // database before the session filters are rebuilt.
                        DB.ExecuteNonQuery("DELETE FROM htblsavedcustomfilters WHERE userid=@p1", DB.NewDBParameter("@p1", userid));
                        if (context.Request["id"] == User.Current().UserID.ToString())
                        {
                            HelpdeskActions2.SetCustomFiltersInSession(false);
                        }
                    }

                    User.Current().Inactive = !active;

                    // The session's open tabs are reset after either change.
                    context.Session["opentabs"] = null;
                }

                // The agent cache is refreshed last, after every check and session update has
                // passed.
                AgentController.UpdateAgent(agentid);

            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
            }

            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Sets the role of user userid to permissionselect, where 0 stores NULL, meaning no role.
        /// The answer is plain text with status 200: "ok" on success or the exception message on
        /// failure. Because "ok" is written before the cache updates, a failure there appends its
        /// message after "ok".
        /// </summary>
        private static void ChangeUserRole()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;
            int userid = int.Parse(context.Request["userid"]);
            // Both ids are parsed outside the try, so bad input escapes as an exception instead of
            // text.
            int permissionselect = int.Parse(context.Request["permissionselect"]);
            try
            {
                string username = Utils.FixDbNull<string>(DB.ExecuteScalar("Select name from htblUsers  where userid = @userid", DB.NewDBParameter("@userid", int.Parse(context.Request["userid"]))));
                DB.ExecuteNonQuery("UPDATE htblusers SET roleid=@p1 WHERE userid=@p2", DB.NewDBParameter("@p1", permissionselect != 0 ? (object)permissionselect : System.DBNull.Value), DB.NewDBParameter("@p2", userid));
                page.Response.Write("ok");

                ClientController.UpdateClient(userid);
                UpdateController.Update(UpdateItem.AgentOptions);

                LoggingController.InsertLogItem(LogTypes.Edit, "Altered 'Role' in users table, row '" + username + "'. (Users)", User.Current());
            }
            catch (Exception ex)
            {
                page.Response.Write(ex.Message);
            }

            #endregion
        }

        /// <summary>
        /// Turns user id into an agent when toagent is "1" and back into a plain user otherwise.
        /// Promotion inserts the agent row, caches the new agent, assigns teams and leaders,
        /// creates a default agentconfig and, if the user owns none, the standard ticket filters.
        /// Emsg becomes "True" when the new agent is active and "False" when it was created
        /// inactive for lack of licenses or when the user was demoted.
        /// </summary>
        private static void ChangeUserFunction()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            int agentid;
            DataTable dt;
            JsReturnObject ret = new JsReturnObject();
            bool result;
            int newagentid;
            Page page = (Page)HttpContext.Current.Handler;
            License license = (License)CacheController.GetFromCache(CacheItem.License);
            try
            {
                result = false;
                string username = Utils.FixDbNull<string>(DB.ExecuteScalar("select name from htblusers where userid = @userid", DB.NewDBParameter("@userid", int.Parse(context.Request["id"]))));

                if (context.Request["toagent"] == "1")
                {
                    int amountofagentlicenses = license.LicensedAgents;
                    List<int> teams = new List<int>();
                    List<int> leaders = new List<int>();
                    if (string.IsNullOrWhiteSpace(context.Request["teams"]) == false)
                    {
                        // Here teams and leaders are separated by ';', the form SelectTeams
                        // returns, for example "3;7".
                        teams = context.Request["teams"].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    }
                    if (string.IsNullOrWhiteSpace(context.Request["leaders"]) == false)
                    {
                        leaders = context.Request["leaders"].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    }

                    if(teams.Count == 0)
                    {
                        throw new CustomException("Agents need to belong to at least one team.", "");
                    }

                    if (license.AgentTrial == false)
                    {
                        int amountofactiveagents = (int)DB.ExecuteScalar("SELECT COUNT(agentid) FROM htblagents INNER JOIN htblusers ON htblusers.userid = htblagents.userid WHERE (active = 1) AND htblusers.userid > 0");
                        // An active agent needs a free license: with 5 licenses and 4 active
                        // agents the row is inserted active and result becomes true, while with 5
                        // of 5 the row is still inserted but inactive and result stays false. In a
                        // trial the new agent is always active.
                        if (amountofagentlicenses > amountofactiveagents)
                        {
                            DB.ExecuteInsert("INSERT htblAgents (userid,active) VALUES (@p1,1)", out newagentid, DB.NewDBParameter("@p1", context.Request["id"]));
                            result = true;
                        }
                        else
                        {
                            DB.ExecuteInsert("INSERT htblAgents (userid,active) VALUES (@p1,0)", out newagentid, DB.NewDBParameter("@p1", context.Request["id"]));
                        }
                    }
                    else
                    {
                        DB.ExecuteInsert("INSERT htblAgents (userid,active) VALUES (@p1,1)", out newagentid, DB.NewDBParameter("@p1", context.Request["id"]));
                        result = true;
                    }

                    // The new Agent model is placed in the cached agent dictionary before
                    // AlterAgentTeams is called for it.
                    Models.Client cachedClient = ClientController.GetCachedClient(int.Parse(context.Request["id"]));
                    Models.Agent newAgent = new Models.Agent(newagentid, result, cachedClient);
                    AgentController.GetCachedAgents()[newagentid] = newAgent;

                    AgentController.AlterAgentTeams(newagentid, teams, leaders);

                    DB.ExecuteNonQuery("INSERT htblagentconfig ([agentid],[emailonassigned],[emailonagentupdate],[emailonclientupdate],[emailonstatechange],[emailonmyupdate],[emailoncreation]) VALUES (@p1,0,0,0,0,0,0)", DB.NewDBParameter("@p1", newagentid));

                    // Standard filters are added only when the user owns no filter yet, so
                    // existing filters of a former agent are kept.
                    if (DB.ExecuteDataset("SELECT filterid FROM htblcustomticketfilters WHERE userid = @p1", DB.NewDBParameter("@p1", context.Request["id"])).Rows.Count == 0)
                    {
                        AddStandarddFilters(int.Parse(context.Request["id"]));
                    }

                    if (context.Request["id"] == User.Current().UserID.ToString())
                    {
                        // For the signed-in user, the agent id, agentconfig, open tabs and custom
                        // filters in the session are refreshed, much as in ChangeAgentActivity.
                        User.Current().AgentID = int.Parse(DB.ExecuteScalar("SELECT agentid FROM htblagents where userid = @p1", DB.NewDBParameter("@p1", context.Request["id"])).ToString());
                        dt = DB.ExecuteDataset("SELECT * FROM htblagentconfig WHERE agentid = @p1", DB.NewDBParameter("@p1", User.Current().AgentID));
                        if (dt.Rows.Count == 0)
                        {
                            DB.ExecuteNonQuery("INSERT htblagentconfig ([agentid],[emailonassigned],[emailonagentupdate],[emailonclientupdate],[emailonstatechange],[emailonmyupdate],[emailoncreation]) VALUES (@p1,0,0,0,0,0,0)", DB.NewDBParameter("@p1", User.Current().AgentID));
                            dt.Rows.Add(dt.NewRow());
                            foreach (DataColumn dc in dt.Columns)
                            {
                                dt.Rows[0][dc.ColumnName] = 1;
                            }
                        }
                        context.Session["agentconfig"] = dt;
                        context.Session["opentabs"] = null;

                        HelpdeskActions2.SetCustomFiltersInSession(false);
                    }
                    WebUser.SetHelpdeskTab(-1, int.Parse(context.Request["id"]));

                    LoggingController.InsertLogItem(LogTypes.Edit, "Made user '" + username + "' an agent. (Users)", User.Current());

                    UpdateController.Update(UpdateItem.AgentOptions);
                }
                else
                {
                    // Demotion: Rows[0] throws when the user has no agent row. The agent must hold
                    // no tickets and appear in no history entry as agentid or agentid2; for
                    // history the message points to a transfer, which TransferFromAgent performs.
                    agentid = int.Parse(DB.ExecuteDataset("SELECT agentid FROM htblagents WHERE userid=@p1", DB.NewDBParameter("@p1", context.Request["id"])).Rows[0][0].ToString());
                    if (DB.ExecuteDataset("SELECT ticketid FROM htblticket WHERE agentid=@p1", DB.NewDBParameter("@p1", agentid)).Rows.Count > 0)
                    {
                        throw new CustomException("This agent still has some tickets.", "");
                    }
                    if (DB.ExecuteDataset("SELECT histid FROM htblhistory WHERE agentid = @p1", DB.NewDBParameter("@p1", agentid)).Rows.Count > 0)
                    {
                        throw new CustomException("Please transfer this agent's data to a different agent first.", "");
                    }
                    if (DB.ExecuteDataset("SELECT histid FROM htblhistory WHERE agentid2 = @p1", DB.NewDBParameter("@p1", agentid)).Rows.Count > 0)
                    {
                        throw new CustomException("Please transfer this agent's data to a different agent first.", "");
                    }
                    // Ticket types that used this agent as default are set to no default agent
                    // instead of blocking the demotion.
                    DB.ExecuteNonQuery("UPDATE htbltickettypes SET agentid = NULL WHERE agentid=@p1", DB.NewDBParameter("@p1", agentid));
                    DB.ExecuteNonQuery("DELETE FROM htblAgentTeam WHERE agentid=@p1", DB.NewDBParameter("@p1", agentid));
                    DB.ExecuteNonQuery("DELETE FROM htblAgents WHERE userid=@p1", DB.NewDBParameter("@p1", context.Request["id"]));
                    DB.ExecuteNonQuery("DELETE FROM htblassignexclusions WHERE typeid=@p1 AND type=1", DB.NewDBParameter("@p1", agentid));
                    DB.ExecuteNonQuery("DELETE FROM htblsavedcustomfilters WHERE userid=@p1", DB.NewDBParameter("@p1", context.Request["id"]));

                    if(context.Request["id"] == User.Current().UserID.ToString())
                    {
                        HelpdeskActions2.SetCustomFiltersInSession(false);
                    }

                    // Compared as text; the signed-in user's agent id is reset when the demoted
                    // agent is their own.
                    if(User.Current().IsAgent() && User.Current().AgentID.ToString() == agentid.ToString())
                    {
                        User.Current().AgentID = 0;
                    }

                    LoggingController.InsertLogItem(LogTypes.Edit, "Made agent '" + username + "' a user. (Users)", User.Current());

                    // After the log entry, the agent is removed from the cache and its cached team
                    // links are set to empty lists.
                    AgentController.DeleteAgent(agentid);
                    AgentController.AlterAgentTeams(agentid, new List<int>(), new List<int>());
                }
                // result is never set on demotion, so every successful demotion answers "False".
                ret.Emsg = result.ToString();
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Emsg = ex.Message;
                ret.Error = true;

            }
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Returns every agent whose user id is greater than lastfound as [userid, name] rows,
        /// newest agent id first. Any failure, a bad lastfound included, is swallowed and nothing
        /// is written.
        /// </summary>
        private static void GetLastAddedAgent()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            try
            {
                int lastfound = int.Parse(context.Request["lastfound"]);
                DataTable dt = DB.ExecuteDataset(@"SELECT htblUsers.userid, htblUsers.name FROM htblagents INNER JOIN
                                                    htblUsers ON htblagents.userid = htblUsers.userid WHERE htblUsers.userid > @p1
                                                    ORDER BY htblagents.agentid DESC", DB.NewDBParameter("@p1", lastfound));
                JsReturnObject ret = new JsReturnObject();
                foreach (DataRow r in dt.Rows)
                {
                    string[] row = { r[0].ToString(), r[1].ToString()};

                    ret.AddedRows.Add(row);
                }
                // Any error already recorded on the context is cleared before the JSON is written.
                context.ClearError();
                context.Response.Write(ret.GetJson());
            }
            catch
            {

            }

            #endregion
        }

        /// <summary>
        /// Returns the team with the highest id as a single [teamid, teamname] row. With no teams,
        /// Rows[0] throws and the empty catch leaves the response empty.
        /// </summary>
        private static void GetLastAddedTeam()
        {
            #region Version 5.0

            try
            {
                DataTable dt = DB.ExecuteDataset(@"SELECT TOP 1 htblTeams.teamid, htblTeams.teamname FROM htblTeams ORDER BY htblTeams.teamid DESC");
                JsReturnObject ret = new JsReturnObject();
                string[] row = {dt.Rows[0][0].ToString(), dt.Rows[0][1].ToString()};

                ret.AddedRows.Add(row);
                
                HttpContext context = HttpContext.Current;
                context.ClearError();
                context.Response.Write(ret.GetJson());
            }
            catch
            {

            }
            #endregion
        }

        /// <summary>
        /// Lists the enabled local Windows accounts of the machine running the site through WMI,
        /// leaving out those whose name and domain already match a helpdesk user, compared
        /// case-insensitively. data is replaced by a table with columns Name, Username, UserDomain,
        /// UPN and Displayname, where the account Name fills three of them and UPN stays empty. For
        /// action addlocalagents the comparison set is limited to users linked to agents.
        /// </summary>
        private static void LocalUsers(ref DataTable data)
        {
            #region Version 5.0        

			HttpContext context = HttpContext.Current;
            // Both the searcher and its result collection are disposed when the using blocks end.
            using (ManagementObjectSearcher objSearcher = new ManagementObjectSearcher("select Caption,Domain,Name from win32_UserAccount WHERE LocalAccount=True AND Disabled = False"))
            using (ManagementObjectCollection objCollection = objSearcher.Get())
            {
                data = new DataTable();
                data.Columns.Add("Name");
                data.Columns.Add("Username");
                data.Columns.Add("UserDomain");
                data.Columns.Add("UPN");
                data.Columns.Add("Displayname");

                DataTable dt = new DataTable();
                if (context.Request["action"] == "addlocalagents")
                {
                    // The RIGHT OUTER JOIN keeps every agent row; an agent with no matching user
                    // yields NULLs, which ToString turns into empty strings in the comparison.
                    dt = DB.ExecuteDataset("SELECT  DISTINCT htblusers.username, htblusers.userdomain FROM htblusers RIGHT OUTER JOIN htblagents on htblagents.userid = htblusers.userid");
                }
                else
                {
                    // For the client import every stored username and domain pair counts.
                    dt = DB.ExecuteDataset("SELECT  DISTINCT htblusers.username, htblusers.userdomain FROM htblusers");
                }

                foreach (ManagementObject strObjCollection in objCollection)
                {
                    bool add = true;
                    // Every account is compared with every stored user, so the work grows with
                    // accounts times users; a single match is enough to skip the account.
                    foreach (DataRow r in dt.Rows)
                    {
                        if (r["username"].ToString().ToLower() == strObjCollection["Name"].ToString().ToLower() && r["userdomain"].ToString().ToLower() == strObjCollection["Domain"].ToString().ToLower())
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        data.Rows.Add(strObjCollection["Name"], strObjCollection["Name"], strObjCollection["Domain"], "", strObjCollection["Name"]);
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Prepares the add-directory-users page: userdoms gets the distinct domains of tblADusers
        /// in sort order, and data gets the accounts of the first of those domains that have no
        /// helpdesk user yet, ordered by display name. With no domains, data is left as passed in.
        /// </summary>
        private static void ADClients(ref DataTable data, ref DataTable userdoms)
        {
            #region Version 5.0

            userdoms = DB.ExecuteDataset("SELECT DISTINCT Userdomain FROM tblADusers ORDER BY Userdomain");
            if (userdoms.Rows.Count > 0)
            {
                data = DB.ExecuteDataset(@"SELECT tblADusers.Name, tblADusers.Username, tblADusers.Userdomain, tblADusers.UPN, tblADusers.Displayname 
                                        FROM tblADusers
                                        left join htblUsers on htblUsers.username = tblADusers.Username and htblUsers.userdomain = tblADusers.Userdomain 
                                        WHERE htblUsers.userid is null AND tblADusers.Userdomain = @dom ORDER BY tblADusers.Displayname", DB.NewDBParameter("@dom", userdoms.Rows[0]["Userdomain"]));
            }

            #endregion
        }

        /// <summary>
        /// Returns one page of accounts from domain dom that have no helpdesk user yet, optionally
        /// filtered by username, as JSON holding the total Amount, the HTML-encoded Values, Page,
        /// DisplayNumber and PageCount. Failures are answered with HTTP 500 and the message.
        /// </summary>
        private static void ShowADUsers()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            try
            {
                string username = context.Request["username"] ?? "";
                int page = 0;
                // A missing or non-numeric page leaves page at 0, which gives the same offset as
                // page 1.
                int.TryParse(context.Request["page"], out page);

                // display is required; a missing or non-numeric value throws and ends in the 500
                // path.
                int displayNumber = int.Parse(context.Request["display"]);

                // The filter matches anywhere in a string built from the display name, " (", the
                // domain, the username and ")", with nothing between domain and username: display
                // name D, domain X and username u give "D (Xu)".
                string usernameq = !string.IsNullOrWhiteSpace(username)
                    ? "AND coalesce(tblADusers.Displayname, '') + ' (' + coalesce(tblADusers.Userdomain, '') + '' + coalesce(tblADusers.Username, '') + ')' LIKE @unm"
                    : "";

                // The count wraps the same filter in a derived table, so Amount agrees with the
                // rows paged below. @unm is passed even when the filter is empty and is then
                // simply not referenced.
                int count = int.Parse(DB.ExecuteDataset(@"SELECT COUNT(Name) AS count FROM ( SELECT tblADusers.Name, tblADusers.Username, tblADusers.Userdomain, tblADusers.UPN, tblADusers.Displayname 
                                                            FROM tblADusers
                                                            left join htblUsers on htblUsers.username = tblADusers.Username and htblUsers.userdomain = tblADusers.Userdomain 
                                                            WHERE htblUsers.userid is null " + usernameq + @" AND tblADusers.Userdomain = @dom) AS derivedtbl_1",
                                                    DB.NewDBParameter("@unm", "%" + username + "%"), DB.NewDBParameter("@dom", context.Request["dom"])
                                                ).Rows[0][0].ToString());

                // The two integers before the parameters are the row offset and displayNumber:
                // page 3 with display 20 gives offset (3-1)*20 = 40, and page 0 or 1 gives 0.
                DataTable dt = DB.ExecuteDataset(@"SELECT tblADusers.Name, tblADusers.Username, tblADusers.Userdomain, tblADusers.UPN, tblADusers.Displayname 
                                                    FROM tblADusers
                                                    left join htblUsers on htblUsers.username = tblADusers.Username and htblUsers.userdomain = tblADusers.Userdomain 
                                                    WHERE htblUsers.userid is null " + usernameq + @" AND tblADusers.Userdomain = @dom  ORDER BY tblADusers.Displayname",
                                                    (((page - 1) * displayNumber) > 0 ? (page - 1) * displayNumber : 0), displayNumber,
                                                    DB.NewDBParameter("@unm", "%" + username + "%"), DB.NewDBParameter("@dom", context.Request["dom"])
                                                );

                List<String[]> rows = new List<string[]>();
                foreach (DataRow row in dt.Rows)
                {
                    string[] temprow = new string[dt.Columns.Count];
                    for(int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Every cell is HTML-encoded before it goes into the JSON.
                        temprow[i] = HttpUtility.HtmlEncode(row[i].ToString());
                    }
                    rows.Add(temprow);
                }
                JsReturnObject ret = new JsReturnObject();
                ret.ReturnValues.Add("Amount", count);
                ret.ReturnValues.Add("Values", rows);
                ret.ReturnValues.Add("Page", page);
                ret.ReturnValues.Add("DisplayNumber", displayNumber);
                // PageCount rounds up: 45 accounts at 20 per page give Math.Ceiling(2.25) = 3.
                ret.ReturnValues.Add("PageCount", Math.Ceiling((double)count / displayNumber));

                context.Response.Clear();
                context.Response.Write(ret.GetJson());

            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(ex.Message);
            }

            #endregion
        }

        /// <summary>
        /// Adds the accounts posted in userSelect as helpdesk users, serving both the directory
        /// import (addadclients) and the local account import (addlocalclients). The whole list is
        /// checked first, and nothing is added if any account already exists or its directory email
        /// belongs to a helpdesk email account. Each added user then takes its details from the
        /// tblADusers row with the same username and domain, when one exists.
        /// </summary>
        private static void ADClients()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            string upn;
            string username;
            string userdomain;
            DataTable dt;
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                // userSelect is a comma-separated list of "username|||domain" entries, for example
                // "u1|||X,u2|||X"; an entry without "|||" makes the [1] index throw.
                string[] result = context.Request["userSelect"].ToString(CultureInfo.InvariantCulture).Split(',');
                int defaultLanguage = TranslationController.GetDefaultLanguage().Id;

                List<string> alreadyInUsers = new List<string>();
                foreach (string s in result)
                {
                    string usernameselect = s.Split(new String[] { "|||" }, StringSplitOptions.None)[0];
                    string userdomainselect = s.Split(new String[] { "|||" }, StringSplitOptions.None)[1];

                    DataTable dt2 = DB.ExecuteDataset("SELECT Displayname, Email, UPN, Description, Telephone, Fax, Mobile, Company, Department, Street, Zip, City, Country FROM tblADusers WHERE Username=@unm AND Userdomain=@dom", DB.NewDBParameter("@unm", usernameselect), DB.NewDBParameter("@dom", userdomainselect));

                    // Existing users are matched on domain and username; every problem found is
                    // collected so all of them are reported in one list.
                    if (DB.ExecuteDataset("SELECT * FROM htblusers WHERE htblusers.userdomain = @userdomain AND htblusers.username = @username", DB.NewDBParameter("@userdomain", userdomainselect), DB.NewDBParameter("@username", usernameselect)).Rows.Count > 0)
                    {
                        alreadyInUsers.Add("This user is already created (" + s + ").");
                    }

                    if (dt2.Rows.Count > 0)
                    {
                        if (DB.ExecuteDataset("SELECT accountid FROM htblemailaccounts WHERE address = @address", DB.NewDBParameter("@address", dt2.Rows[0]["Email"])).Rows.Count > 0)
                        {
                            alreadyInUsers.Add("This user's email is already used for a helpdesk email account (" + s + ")!");
                        }
                    }
                }

                if (alreadyInUsers.Count > 0)
                {
                    throw new CustomException("<ul><li>" + string.Join("</li><li>", alreadyInUsers) + "</li></ul>", "");
                }

                foreach (string s in result)
                {
                    username = s.Split(new String[] { "|||" }, StringSplitOptions.None)[0];
                    userdomain = s.Split(new String[] { "|||" }, StringSplitOptions.None)[1];
                    dt = DB.ExecuteDataset("SELECT Displayname, Email, UPN, Description, Telephone, Fax, Mobile, Company, Department, Street, Zip, City, Country FROM tblADusers WHERE Username=@unm AND Userdomain=@dom", DB.NewDBParameter("@unm", username), DB.NewDBParameter("@dom", userdomain));
                    
                    int userid;
                    if (context.Request["action"] == "addlocalclients")
                    {
                        DB.ExecuteInsert("INSERT INTO htblusers(username, userdomain, name, language) VALUES(@p1,@p2,@p3,@language)", out userid, DB.NewDBParameter("@p1", username), DB.NewDBParameter("@p2", userdomain), DB.NewDBParameter("@p3", username), DB.NewDBParameter("@language", defaultLanguage));
                    }
                    else
                    {
                        DB.ExecuteInsert("INSERT INTO htblusers(username, userdomain, name, language) VALUES(@p1,@p2,@p3,@language)", out userid, DB.NewDBParameter("@p1", username), DB.NewDBParameter("@p2", userdomain), DB.NewDBParameter("@p3", userdomain + "\\" + username), DB.NewDBParameter("@language", defaultLanguage));
                    }
                    if (dt.Rows.Count > 0)
                    {
                        string name;
                        // The display name wins when present and non-empty; otherwise the bare
                        // username is used, for directory accounts too.
                        if(dt.Rows[0]["Displayname"] != System.DBNull.Value && (string)dt.Rows[0]["Displayname"] != "")
                        {
                            name = (string)dt.Rows[0]["Displayname"];
                        }
                        else
                        {
                            name = username;
                        }
                        // upn holds the directory email here. If another helpdesk user already has
                        // that address it is cleared and the email column is left out of the
                        // UPDATE, so the new user gets no email rather than a duplicate; the @p1
                        // parameter is still passed.
                        upn = dt.Rows[0]["Email"].ToString();
                        if (DB.ExecuteDataset("SELECT userid FROM htblusers WHERE email = @email", DB.NewDBParameter("@email", upn)).Rows.Count > 0)
                        {
                            upn = "";
                        }
                        // address is built from Street, Zip and City joined by single spaces;
                        // Country is read but not stored.
                        DB.ExecuteNonQuery("UPDATE htblusers SET name = @p0" + (String.IsNullOrEmpty(upn) ? "" : ", email = @p1") + ", upn = @p2, description = @p3, telephone = @p4, fax = @p5, mobile = @p6, company = @p7, department = @p8, address = @p9 WHERE userid = @p10",
                        DB.NewDBParameter("@p0", name),
                        DB.NewDBParameter("@p1", dt.Rows[0]["Email"]),
                        DB.NewDBParameter("@p2", dt.Rows[0]["UPN"]),
                        DB.NewDBParameter("@p3", dt.Rows[0]["Description"]), 
                        DB.NewDBParameter("@p4", dt.Rows[0]["Telephone"]),
                        DB.NewDBParameter("@p5", dt.Rows[0]["Fax"]), 
                        DB.NewDBParameter("@p6", dt.Rows[0]["Mobile"]), 
                        DB.NewDBParameter("@p7", dt.Rows[0]["Company"]), 
                        DB.NewDBParameter("@p8", dt.Rows[0]["Department"]), 
                        DB.NewDBParameter("@p9", dt.Rows[0]["Street"] + " " + dt.Rows[0]["Zip"] + " " + dt.Rows[0]["City"]),
                        DB.NewDBParameter("@p10", userid));
                    }

                    // The client cache and the thumbnail are refreshed for every added user,
                    // whether or not a directory row was found.
                    ClientController.UpdateClient(userid);
                    ThumbImage.ResetUserImage(userdomain, username, userid);

                    // One row of thirteen empty strings per added user, so the number of rows
                    // equals the number of users added.
                    string[] row = { "", "", "", "", "", "", "", "", "", "", "", "", "" };
                    ret.AddedRows.Add(row);

                    if (context.Request["action"] == "addadclients")
                    {
                        LoggingController.InsertLogItem(LogTypes.Add, "Added AD user: '" + username + "'. (Users)", username, User.Current());
                    }
                    else if (context.Request["action"] == "addlocalclients")
                    {
                        LoggingController.InsertLogItem(LogTypes.Add, "Added local user: '" + username + "'. (Users)", username, User.Current());
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Creates the five standard ticket filters for userid (All tickets, Assigned to me,
        /// Unassigned, SLA overtime, Related to me) together with their state and field items and a
        /// saved entry for each. A session flag stops a second run in the same session while one is
        /// under way. Any existing filter with one of these titles is deleted before being
        /// recreated, so a repeat run replaces rather than duplicates. ChangeUserFunction calls it
        /// for a newly promoted agent without filters.
        /// </summary>
        internal static void AddStandarddFilters(int userid)
        {
            #region Version 5.0
            
            HttpContext context = HttpContext.Current;
            // The flag is set here and cleared only at the very end, so a run that throws part-way
            // leaves it set and later calls in the same session return at once.
            if (context.Session["addingstandardfilters"] == null)
            {
                context.Session["addingstandardfilters"] = "1";
                // filterid[0] to filterid[4] receive the new ids in the order the filters are
                // created.
                int[] filterid = new int[5];
                List<string[]> teamstates = new List<string[]>();

                // Delete-then-insert per title keeps at most one filter of each standard title for
                // the user.
                DB.ExecuteNonQuery("DELETE FROM htblcustomticketfilters WHERE title = @p1 AND userid = @p2", DB.NewDBParameter("@p1", "All tickets"), DB.NewDBParameter("@p2", userid));
                DB.ExecuteInsert("INSERT htblcustomticketfilters (title, userid) VALUES ('All tickets', @p1)", out filterid[0], DB.NewDBParameter("@p1", userid));

                DB.ExecuteNonQuery("DELETE FROM htblcustomticketfilters WHERE title = @p1 AND userid = @p2", DB.NewDBParameter("@p1", "Assigned to me"), DB.NewDBParameter("@p2", userid));
                DB.ExecuteInsert("INSERT htblcustomticketfilters (title, assigned, userid) VALUES ('Assigned to me', 1, @p1)", out filterid[1], DB.NewDBParameter("@p1", userid));            

                DB.ExecuteNonQuery("DELETE FROM htblcustomticketfilters WHERE title = @p1 AND userid = @p2", DB.NewDBParameter("@p1", "Unassigned"), DB.NewDBParameter("@p2", userid));
                DB.ExecuteInsert("INSERT htblcustomticketfilters (title, unassigned, userid) VALUES ('Unassigned', 1, @p1)", out filterid[2], DB.NewDBParameter("@p1", userid));            

                DB.ExecuteNonQuery("DELETE FROM htblcustomticketfilters WHERE title = @p1 AND userid = @p2", DB.NewDBParameter("@p1", "SLA overtime"), DB.NewDBParameter("@p2", userid));
                DB.ExecuteInsert("INSERT htblcustomticketfilters (title, slaovertime, userid) VALUES ('SLA overtime', 1, @p1)", out filterid[3], DB.NewDBParameter("@p1", userid));            

                DB.ExecuteNonQuery("DELETE FROM htblcustomticketfilters WHERE title = @p1 AND userid = @p2", DB.NewDBParameter("@p1", "Related to me"), DB.NewDBParameter("@p2", userid));
                DB.ExecuteInsert("INSERT htblcustomticketfilters (title, related, userid) VALUES ('Related to me', 1, @p1)", out filterid[4], DB.NewDBParameter("@p1", userid));            

                List<string> fieldlist = new List<string>();
                // The shown ticket fields are fetched once and used twice: as type 8 items of each
                // filter, and joined with '|' in the saved filter data, so fields a, b and c
                // become "a|b|c".
                HelpdeskActions.ReviewShownFields(ref fieldlist, 0);
                string fieldsstring = "";
                foreach (string s in fieldlist)
                {
                    if (fieldsstring != "")
                    {
                        fieldsstring += "|";
                    }
                    fieldsstring += s;
                }

                foreach (int id in filterid)
                {
                    // Every cached state except StateID 1 is added to each filter as a type 0
                    // item; an insert that fails is skipped silently.
                    foreach (State state in StateController.GetClonedCachedStates().Values)
                    {
                        if (state.StateID != 1)
                        {
                            try
                            {
                                DB.ExecuteNonQuery("INSERT htblcustomticketfilteritems (filterid, type, itemid) VALUES (@p1,@p2,@p3)", DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", 0), DB.NewDBParameter("@p3", state.StateID));
                                // Only states successfully added to the first filter are collected
                                // into teamstates, as ["0", stateid] pairs for the saved filter
                                // data.
                                if (id == filterid[0])
                                {
                                    teamstates.Add(new string[] { "0", state.StateID.ToString() });
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                    foreach (string s in fieldlist)
                    {
                        DB.ExecuteNonQuery("INSERT htblcustomticketfilteritems (filterid, [type], itemid) VALUES (@p1,@p2,@p3)", DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", 8), DB.NewDBParameter("@p3", s));
                    }
                }

                // Each saved filter is stored as the JSON of a JsReturnObject: a 20-value header
                // row starting with the filter id and title, then the state rows, then ["8",
                // fields]. For the four flagged filters the headers differ only in id, title and
                // one boolean slot set to "True"; All tickets sets none and is saved without state
                // rows.
                JsReturnObject data = new JsReturnObject();
                data.AddedRows.Add(new string[] { filterid[0].ToString(), "All tickets", "0", "", "", "False", "False", "False", "False", "False", "False", "100", "1", "asc", "1", "", "", "", "False", "False" });
                data.AddedRows.Add(new string[] { "8", fieldsstring });
                // Sort orders are 1, 1, 2, 3 and 4 in the order the filters are saved, so All
                // tickets and Assigned to me share 1.
                DB.ExecuteNonQuery("INSERT htblsavedcustomfilters (userid, filterdata, sortorder, amount) VALUES (@p1,@p2,1,0)", DB.NewDBParameter("@p1", userid), DB.NewDBParameter("@p2", data.GetJson()));

                data = new JsReturnObject();
                data.AddedRows.Add(new string[] { filterid[1].ToString(), "Assigned to me", "0", "", "", "False", "False", "True", "False", "False", "False", "100", "1", "asc", "1", "", "", "", "False", "False" });
                foreach (string[] s in teamstates)
                {
                    data.AddedRows.Add(s);
                }
                data.AddedRows.Add(new string[] { "8", fieldsstring });
                DB.ExecuteNonQuery("INSERT htblsavedcustomfilters (userid, filterdata, sortorder, amount) VALUES (@p1,@p2,1,0)", DB.NewDBParameter("@p1", userid), DB.NewDBParameter("@p2", data.GetJson()));

                data = new JsReturnObject();
                data.AddedRows.Add(new string[] { filterid[2].ToString(), "Unassigned", "0", "", "", "False", "False", "False", "True", "False", "False", "100", "1", "asc", "1", "", "", "", "False", "False" });
                foreach (string[] s in teamstates)
                {
                    data.AddedRows.Add(s);
                }
                data.AddedRows.Add(new string[] { "8", fieldsstring });
                DB.ExecuteNonQuery("INSERT htblsavedcustomfilters (userid, filterdata, sortorder, amount) VALUES (@p1,@p2,2,0)", DB.NewDBParameter("@p1", userid), DB.NewDBParameter("@p2", data.GetJson()));
            
                data = new JsReturnObject();
                data.AddedRows.Add(new string[] { filterid[3].ToString(), "SLA overtime", "0", "", "", "False", "True", "False", "False", "False", "False", "100", "1", "asc", "1", "", "", "", "False", "False" });
                foreach (string[] s in teamstates)
                {
                    data.AddedRows.Add(s);
                }
                data.AddedRows.Add(new string[] { "8", fieldsstring });
                DB.ExecuteNonQuery("INSERT htblsavedcustomfilters (userid, filterdata, sortorder, amount) VALUES (@p1,@p2,3,0)", DB.NewDBParameter("@p1", userid), DB.NewDBParameter("@p2", data.GetJson()));

                data = new JsReturnObject();
                data.AddedRows.Add(new string[] { filterid[4].ToString(), "Related to me", "0", "", "", "False", "False", "False", "False", "True", "False", "100", "1", "asc", "1", "", "", "", "False", "False" });
                foreach (string[] s in teamstates)
                {
                    data.AddedRows.Add(s);
                }
                data.AddedRows.Add(new string[] { "8", fieldsstring });
                DB.ExecuteNonQuery("INSERT htblsavedcustomfilters (userid, filterdata, sortorder, amount) VALUES (@p1,@p2,4,0)", DB.NewDBParameter("@p1", userid), DB.NewDBParameter("@p2", data.GetJson()));

                // When the filters belong to the signed-in user, the session's filters are
                // reloaded.
                if (userid.ToString() == User.Current().UserID.ToString())
                {
                    HelpdeskActions2.SetCustomFiltersInSession(true);
                }

                context.Session["addingstandardfilters"] = null;
            }

            #endregion
        }

        /// <summary>
        /// Imports helpdesk users from an uploaded .csv file in two passes: the first checks the
        /// header and every row without writing anything, the second inserts the rows only if no
        /// row failed. Should an insert or picture copy then fail, every user inserted in this
        /// request is deleted again, so the import is all or nothing. The reply is a hand-built
        /// JSON object with error, rowerrors, message, success, failure and failedRows.
        /// </summary>
        private static void AddCSVUsers()
        {
            #region Version 5.0

            #region checks

            Page page = (Page)HttpContext.Current.Handler;
            string error;
            int _amountofusers;
            bool failed = false;
            HttpContext context = System.Web.HttpContext.Current;
            // Files[0] is read outside the try; a request without a file throws here.
            System.Web.HttpPostedFile uploadedcsv = context.Request.Files[0];
            List<string[]> data = new List<string[]>();
            context.Response.Clear();
            error = "";

            _amountofusers = 0;
            Dictionary<int, string> errors = new Dictionary<int, string>();
            StringBuilder sb;
            List<string> addedRows = new List<string>();
            List<int> failedRows = new List<int>();


            // An empty file is not parsed; the reply names the application's MaxFileSize setting
            // as the upper bound.
            if (uploadedcsv.ContentLength > 0)
            {
                try
                {
                    if (Path.GetExtension(uploadedcsv.FileName).ToLower() != ".csv")
                    {
                        error += "Only file extension .csv allowed.";
                        throw new CustomException(error);
                    }
                    data = GARTATRO.General.ParseCSV(uploadedcsv.InputStream, -1);
                    uploadedcsv.InputStream.Close();
                    bool firstrowdone = false;
                    int rowCount = 0;
                    // A header row alone, fewer than two rows in all, counts as no user data.
                    if (data.Count < 2)
                    {
                        throw new CustomException("No user data found.");
                    }
                    List<string> checkarray = new List<string>();
                    List<string> checkarrayemail = new List<string>();

                    foreach (string[] dr in data)
                    {
                        rowCount++;
                        if (!firstrowdone)
                        {
                            // The first row is the header and must hold, from column 0 on, Name,
                            // Email, Picture, Description, Address, Telephone, Mobile, Fax,
                            // Company, Department and Info, compared case-insensitively; further
                            // columns after these are allowed. The first mismatch aborts the whole
                            // import with its message.
                            if (dr.Length < 11)
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing columns.");
                            }
                            else if (dr[0].ToLower() != "name")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Name column.");
                            }
                            else if (dr[1].ToLower() != "email")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Email column.");
                            }
                            else if (dr[2].ToLower() != "picture")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Picture column.");
                            }
                            else if (dr[3].ToLower() != "description")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Description column.");
                            }
                            else if (dr[4].ToLower() != "address")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Address column.");
                            }
                            else if (dr[5].ToLower() != "telephone")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Telephone column.");
                            }
                            else if (dr[6].ToLower() != "mobile")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Mobile column.");
                            }
                            else if (dr[7].ToLower() != "fax")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Fax column.");
                            }
                            else if (dr[8].ToLower() != "company")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Company column.");
                            }
                            else if (dr[9].ToLower() != "department")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Department column.");
                            }
                            else if (dr[10].ToLower() != "info")
                            {
                                throw new CustomException(
                                    "The csv-file has a wrong format: missing Info column.");
                            }
                            else
                            {
                                firstrowdone = true;
                            }
                        }
                        else
                        {
                            // Rows whose cells are all empty are skipped in both passes and never
                            // reported, but rowCount still advances for them, so reported row
                            // numbers keep matching the parsed rows with the header as row 1.
                            if (dr.AsEnumerable().Where(x => !string.IsNullOrEmpty(x)).Count() == 0)
                            {
                                continue;
                            }
                            error = "";
                            // Only the first 11 cells are trimmed; a data row with fewer cells
                            // throws here, which the outer catch turns into a failure of the whole
                            // import.
                            for (int i = 0; i < 11; i++)
                            {
                                dr[i] = dr[i].Trim();
                            }

                            // Email checks stop at the first problem: missing, invalid, already
                            // stored, or repeated from an earlier row (compared lower-case). Only
                            // an email that passes all of them is remembered for later rows.
                            if (String.IsNullOrEmpty(dr[1]))
                            {
                                error += " Missing email.";
                            }
                            else if (!GARTATRO.General.IsValidEmail(dr[1]))
                            {
                                error += " Invalid email: '" + dr[1] + "'.";
                            }
                            else if (DB.ExecuteDataset("SELECT userid FROM htblusers WHERE email = @email", DB.NewDBParameter("@email", dr[1])).Rows.Count > 0)
                            {
                                error += " User email already used: '" + dr[1] + "'.";
                            }
                            else if (checkarrayemail.Contains(dr[1].ToLower()))
                            {
                                error += " User email already found in a previous row: '" + dr[0] + "'.";
                            }
                            else
                            {
                                checkarrayemail.Add(dr[1].ToLower());
                            }

                            // Names go through the same checks and must be unique both in
                            // htblusers and within the file; the duplicate messages for email and
                            // for name both quote the name cell.
                            if (String.IsNullOrEmpty(dr[0]))
                            {
                                error += " Missing name.";
                            }
                            else if (DB.ExecuteDataset("SELECT userid FROM htblusers WHERE name = @name", DB.NewDBParameter("@name", dr[0])).Rows.Count > 0)
                            {
                                error += " User name already used: '" + dr[0] + "'.";
                            }
                            else if (checkarray.Contains(dr[0].ToLower()))
                            {
                                error += " User name already found in a previous row: '" + dr[0] + "'.";
                            }
                            else
                            {
                                checkarray.Add(dr[0].ToLower());
                            }

                            // Picture is a path on the server's file system; a file must exist and
                            // end in .jpg or .jpeg. An exception from GetAttributes, such as for a
                            // path that does not exist, becomes the row's picture error.
                            if (dr[2].Trim() != "")
                            {
                                try
                                {
                                    if (File.GetAttributes(dr[2].Trim()) == FileAttributes.Directory)
                                    {
                                        if (Directory.Exists(dr[2].Trim()) == false)
                                        {
                                            error += " Directory doesn't exist (" + dr[2].Trim() + ").";
                                        }
                                    }
                                    else
                                    {
                                        if (File.Exists(dr[2].Trim()) == false)
                                        {
                                            error += " File doesn't exist (" + dr[2].Trim() + ").";
                                        }
                                        else
                                        {
                                            if (Path.GetExtension(dr[2].Trim()).ToLower() != ".jpg" &&
                                                       Path.GetExtension(dr[2].Trim()).ToLower() != ".jpeg")
                                            {
                                                error += " Only .jpg image are allowed when importing users.";
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    error += " Unable to add user picture: " + ex.Message;
                                }
                            }

                            // A row with any error adds one entry keyed by its row number and
                            // raises the failure count; checking goes on so every bad row is
                            // reported.
                            if (error != "")
                            {
                                errors.Add(rowCount, error);
                                _amountofusers++;
                                failed = true;
                                error = "";
                            }
                        }
                    }
                    // The insert pass runs only when checking found nothing, walking the same
                    // parsed rows with a fresh row counter.
                    if (!failed)
                    {
                        rowCount = 0;
                        firstrowdone = false;
                        foreach (string[] dr in data)
                        {
                            string faulty = "";
                            rowCount++;
                            if (!firstrowdone)
                            {
                                firstrowdone = true;
                            }
                            else
                            {
                                if (dr.AsEnumerable().Where(x => !string.IsNullOrEmpty(x)).Count() == 0)
                                {
                                    continue;
                                }
                                int userId = 0;
                                try
                                {
                                    // The new id is recorded right after the insert so a later
                                    // failure can roll this user back.
                                    DB.ExecuteInsert(@"INSERT INTO htblUsers(name, email, description, address, telephone, mobile, fax, company, department, info) 
                                                    VALUES(@name, @email, @description, @address, @telephone, @mobile, @fax, @company, @department, @info)",
                                        out userId,
                                        DB.NewDBParameter("@name", dr[0]),
                                        DB.NewDBParameter("@email", dr[1]),
                                        DB.NewDBParameter("@description", dr[3]),
                                        DB.NewDBParameter("@address", dr[4]),
                                        DB.NewDBParameter("@telephone", dr[5]),
                                        DB.NewDBParameter("@mobile", dr[6]),
                                        DB.NewDBParameter("@fax", dr[7]),
                                        DB.NewDBParameter("@company", dr[8]),
                                        DB.NewDBParameter("@department", dr[9]),
                                        DB.NewDBParameter("@info", dr[10]));
                                    addedRows.Add(userId.ToString());
                                }
                                catch (Exception ex)
                                {
                                    faulty += " Database error when adding user '" + dr[0] + "': " + ex.Message;
                                }

                                // The picture is copied to <new id>.jpg under helpdesk/pictures,
                                // overwriting any file of that name.
                                if (dr[2].Trim() != "")
                                {
                                    try
                                    {
                                        string fn = context.Server.MapPath("~/helpdesk/pictures\\" + userId + ".jpg");
                                        File.Copy(dr[2].Trim(), fn, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        faulty += " Unable to add user picture: " + ex.Message;
                                    }
                                }
                                if (faulty != "")
                                {
                                    errors.Add(rowCount, faulty);
                                    _amountofusers++;
                                    failed = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ex.GetType() != typeof(CustomException))
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                    failed = true;
                    error = ex.Message;
                }
            }
            else
            {
                error = "Filesize has to be between 0MB and " + context.Application["MaxFileSize"] + "MB.";
                failed = true;
            }

            // On any failure, each user inserted in this request is deleted again along with its
            // picture, ignoring a missing file. Only a fully successful import refreshes the
            // client cache and writes a log entry.
            if (failed)
            {
                if (error == "")
                {
                    error = "Users could not be imported.";
                }
                foreach (string s in addedRows)
                {
                    DB.ExecuteNonQuery("DELETE FROM htblusers WHERE userid = @userid", DB.NewDBParameter("@userid", s));
                    try
                    {
                        File.Delete(context.Server.MapPath("~/helpdesk/pictures\\" + int.Parse(s) + ".jpg"));
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                LoggingController.InsertLogItem(LogTypes.Add, "Added .CSV-users (Users)", User.Current());
                foreach (string s in addedRows)
                {
                    ClientController.UpdateClient(int.Parse(s));
                }
            }

            //the report shows at most 200 row errors
            sb = new StringBuilder();
            int errorIndex = 1;
            // At most 200 row errors are listed. With more, the 201st entry is replaced by one
            // saying how many were left out: 250 errors give 200 entries plus "50 more errors."
            // under the 201st row's number.
            foreach (var entry in errors)
            {
                if (errorIndex > 200)
                {
                    if (errors.Count <= 200)
                    {
                        break;
                    }
                    else
                    {
                        sb.Append("{\"rowNumber\": " + entry.Key + ",\"message\": \"" + (errors.Count - 200).ToString() + " more errors.\"},");
                        break;
                    }
                }
                string msg = entry.Value;
                // Backslashes are doubled and CRLF pairs removed so the message can be placed
                // inside a JSON string literal.
                msg = msg.Replace(@"\", @"\\");
                msg = System.Text.RegularExpressions.Regex.Replace(msg, "\r\n", String.Empty);
                sb.Append("{\"rowNumber\": " + entry.Key + ",\"message\": \"" + msg + "\"},");
                errorIndex++;
            }
            string json = sb.ToString().TrimEnd(',');

            error = error.Replace(@"\", @"\\");
            error = System.Text.RegularExpressions.Regex.Replace(error, "\r\n", String.Empty);

            // success is the number of users inserted in this request, also on failure after they
            // were deleted again; failure is the number of rows with errors.
            context.Response.Write("{ \"error\":" + failed.ToString().ToLower() + ", \"rowerrors\" : [" + json + "] , \"message\":\"" + error + "\", \"success\":" + addedRows.Count + ", \"failure\":" + _amountofusers + ", \"failedRows\":\"" + String.Join(",", failedRows.ToArray()) + "\"}");

            #endregion

            

            #endregion
        }

        /// <summary>
        /// Creates a user role named name and grants it every permission whose checkbox
        /// permission_&lt;permissionid&gt; was posted as "on". Nothing happens unless name is
        /// non-empty and chksm is valid for it. The added row holds the name, the new role id, an
        /// empty cell and links for changing members and permissions.
        /// </summary>
        private static void AddPermission()
        {
            #region Version 5.0

            string name;
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                name = context.Request["name"];
                string chksm = context.Request["chksm"];
                if (name != "" && General.ValidChecksum(chksm, name))
                {
                    int roleid;
                    DB.ExecuteInsert("INSERT INTO tsysRoles (name) VALUES (@name)", out roleid, DB.NewDBParameter("@name", name));
                    foreach (DataRow dr in DB.ExecuteDataset("SELECT * FROM tsysPermissions").Rows)
                    {
                        // Every permission in tsysPermissions is looked up in the request by its
                        // id: permission 12 is granted when permission_12=on is posted.
                        if (!String.IsNullOrEmpty(context.Request["permission_" + dr["permissionid"]]) && context.Request["permission_" + dr["permissionid"]] == "on")
                        {
                            int rolepermissionid;
                            DB.ExecuteInsert("INSERT INTO tsysRolePermissions (permissionid, roleid) VALUES (@permissionid, @roleid)", out rolepermissionid, DB.NewDBParameter("@permissionid", dr["permissionid"]), DB.NewDBParameter("@roleid", roleid));
                        }
                    }

                    string[] row =
                            {
                        name,
                        roleid.ToString(),
                        "",
                        "<a title=\"Change members\" href=\"" + General.PathPrefix() + "configuration/HelpdeskUsers/HelpdeskUsersActions.aspx?action=changemembers\" class=\"changemembers\"><img src=\"" + General.PathPrefix() + "images/page_white_world.png\" width=\"16\" height=\"16\"/></a>",
                        "<a href=\"" + General.PathPrefix() + "configuration/HelpdeskUsers/HelpdeskUsersActions.aspx?action=changepermission\" class=\"changepermission\"><img src=\"" + General.PathPrefix() + "images/edit.png\" width=\"16\" height=\"16\"/></a>",
                    };
                    ret.AddedRows.Add(row);

                    WebroleController.UpdateWebRole(roleid);

                    LoggingController.InsertLogItem(LogTypes.Add, "Added user role: '" + name + "'. (User roles)", name, User.Current());
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Deletes the role whose id is posted as permissionid. Users holding the role are set to
        /// no role first, then the role row is deleted, the webrole cache entry dropped and the
        /// removal logged.
        /// </summary>
        private static void DeletePermission()
        {
            #region Version 5.0

            JsReturnObject ret = new JsReturnObject();
            // Parsed outside the try, so a bad permissionid leaves the handler as an exception.
            int permissionid = int.Parse(HttpContext.Current.Request["permissionid"]);
            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                string rolename = (string)DB.ExecuteScalar("select name from tsysroles WHERE roleid=@p1", DB.NewDBParameter("@p1", permissionid));
                DB.ExecuteNonQuery("UPDATE htblusers SET roleid = null WHERE roleid=@p1", DB.NewDBParameter("@p1", permissionid));
                DB.ExecuteNonQuery("DELETE FROM tsysroles WHERE roleid=@p1", DB.NewDBParameter("@p1", permissionid));
                ret.AddedRows.Add(new string[] { "ok" });

                WebroleController.DeleteWebrole(permissionid);

                LoggingController.InsertLogItem(LogTypes.Remove, "Deleted user role: '" + rolename + "'. (Helpdesk teams)", rolename, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Renames role id and replaces its permission set: every tsysRolePermissions row of the
        /// role is deleted, then one row is inserted per permission posted as "on", so an unchecked
        /// permission is revoked. It is guarded by the same non-empty name and checksum test as
        /// AddPermission.
        /// </summary>
        private static void ChangePermission()
        {
            #region Version 5.0

            HttpContext context;
            int value;
            JsReturnObject ret;
            string name;
            Page page = (Page)HttpContext.Current.Handler;
            context = HttpContext.Current;
            ret = new JsReturnObject();
            try
            {
                value = int.Parse(context.Request["id"]);
                name = context.Request["name"];
                if (name != "" && General.ValidChecksum(context.Request["chksm"], name))
                {
                    string oldname = (string)DB.ExecuteScalar("select name from tsysroles WHERE roleid=@p1", DB.NewDBParameter("@p1", value));
                    DB.ExecuteNonQuery("UPDATE tsysroles SET name = @name WHERE roleid = @roleid", DB.NewDBParameter("@name", name), DB.NewDBParameter("@roleid", value));
                    DB.ExecuteNonQuery("DELETE FROM tsysRolePermissions WHERE Roleid = @Roleid", DB.NewDBParameter("@Roleid", value));
                    foreach (DataRow dr in DB.ExecuteDataset("SELECT * FROM tsysPermissions").Rows)
                    {
                        if (!String.IsNullOrEmpty(context.Request["permission_" + dr["permissionid"]]) && context.Request["permission_" + dr["permissionid"]] == "on")
                        {
                            int rolepermissionid;
                            DB.ExecuteInsert("INSERT INTO tsysRolePermissions (permissionid, roleid) VALUES (@permissionid, @roleid)", out rolepermissionid, DB.NewDBParameter("@permissionid", dr["permissionid"]), DB.NewDBParameter("@roleid", value));
                        }
                    }

                    ret.AddedRows.Add(new string[]{ name });

                    WebroleController.UpdateWebRole(value);

                    LoggingController.InsertLogItem(LogTypes.Edit, "Altered user role: '" + oldname + "'. (Helpdesk teams)", User.Current());
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Inline rename of the role permissionid to value; the old name is read first so the log
        /// shows old and new names.
        /// </summary>
        private static void PermissionName()
        {
            #region Version 5.0

            HttpContext context;
            JsReturnObject ret;
            int permissionid;
            string permissionname;
            Page page = (Page)HttpContext.Current.Handler;
            context = HttpContext.Current;
            ret = new JsReturnObject();
            try
            {
                permissionid = int.Parse(context.Request["permissionid"]);
                permissionname = (string)DB.ExecuteScalar("select name from tsysroles WHERE roleid=@p1", DB.NewDBParameter("@p1", permissionid));
                DB.ExecuteNonQuery("UPDATE tsysroles SET name=@p1 WHERE roleid=@p2", DB.NewDBParameter("@p1", context.Request["value"]), DB.NewDBParameter("@p2", permissionid));
                ret.AddedRows.Add(new string[] { context.Request["value"] });

                WebroleController.UpdateWebRole(permissionid);

                LoggingController.InsertLogItem(LogTypes.Edit, "Altered user role: '" + permissionname + "'. (Helpdesk teams)", permissionname, context.Request["value"], User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Makes role id the only default role: Default is cleared on every role, then set on the
        /// one given. Dispatched on a GET only. An id matching no role leaves no role marked as
        /// default.
        /// </summary>
        private static void SetDefaultPermission()
        {
            #region Version 5.0

            JsReturnObject ret = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                int roleid = int.Parse(HttpContext.Current.Request["id"]);
                DB.ExecuteNonQuery("UPDATE tsysroles SET [Default]=0");
                DB.ExecuteNonQuery("UPDATE tsysroles SET [Default]=1 WHERE roleid=@p2", DB.NewDBParameter("@p2", roleid));
                ret.AddedRows.Add(new string[] { context.Request["value"] });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Copies configuration from agent agentselect to the agent of user id. When senddata is
        /// "1" nothing is written and the response previews the source: first ["1" or "0" for
        /// active, role id], then one [teamid, webroleid] row per team. Otherwise the target
        /// receives the source's active flag, team memberships with roles, notification settings,
        /// assignment exclusion, custom filters and ticket sort order. The log entry is written in
        /// both modes.
        /// </summary>
        private static void CopyFromAgent()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            DataTable dt;
            JsReturnObject ret = new JsReturnObject();
            DataTable dt2;
            int fromAgentid;
            Page page = (Page)HttpContext.Current.Handler;
            License license = (License)CacheController.GetFromCache(CacheItem.License);
            try
            {
                fromAgentid = int.Parse(context.Request["agentselect"]);

                DataTable teams = DB.ExecuteDataset(@"SELECT htblagentteam.teamid, htblagentteam.webroleid
                                                    FROM htblagentteam INNER JOIN htblteams ON htblagentteam.teamid = htblteams.teamid
                                                    WHERE (htblagentteam.agentid = @p1)", DB.NewDBParameter("@p1", fromAgentid));

                // Rows[0] of this table is used in both modes, so an agentselect that names no
                // agent ends in the error branch.
                DataTable user = DB.ExecuteDataset("SELECT htblusers.userid, htblagents.active, htblusers.ticketssort, htblusers.roleid AS permissionid FROM htblagents INNER JOIN htblusers ON htblusers.userid = htblagents.userid WHERE htblagents.agentid = @p1", DB.NewDBParameter("@p1", fromAgentid));
                

                #region Logging
                // The names of both users are read up front for the log message only.
                int toUserId = int.Parse(context.Request["id"]);
                string toUsername = Utils.FixDbNull<string>(DB.ExecuteScalar("Select name from htblUsers  where userid = @userid", DB.NewDBParameter("@userid", toUserId)));

                int fromAgentInt = (int)DB.ExecuteScalar("Select userid from htblagents  where agentid = @agentid", DB.NewDBParameter("@agentid", int.Parse(context.Request["agentselect"])));
                string fromUsername = Utils.FixDbNull<string>(DB.ExecuteScalar("Select name from htblUsers  where userid = @userid", DB.NewDBParameter("@userid", fromAgentInt)));
                #endregion

                //Client. Assign teams and rights from agent
                if (context.Request["senddata"] == null || context.Request["senddata"] != "1")
                {
                    dt2 = DB.ExecuteDataset("SELECT agentid, active FROM htblagents WHERE userid = @p1", DB.NewDBParameter("@p1", context.Request["id"]));
                    int agentid = int.Parse(dt2.Rows[0]["agentid"].ToString());

                    // A license check runs only when the source is active and the target is not;
                    // it refuses once the count of all active agents reaches LicensedAgents + 1.
                    if (bool.Parse(user.Rows[0]["active"].ToString()) && !bool.Parse(dt2.Rows[0]["active"].ToString()))
                    {
                        int licensedagents = license.LicensedAgents + 1;
                        int amountofagents = int.Parse(DB.ExecuteScalar("SELECT COUNT(agentid) FROM htblagents WHERE (active = 1)").ToString());
                        if (licensedagents <= amountofagents)
                        {
                            throw new CustomException("You do not have enough agent licenses to make this agent active.", "");
                        }
                    }



                    DB.ExecuteNonQuery("UPDATE htblagents SET active = @p1 WHERE agentid = @p3", DB.NewDBParameter("@p1", bool.Parse(user.Rows[0]["active"].ToString()) ? 1 : 0), DB.NewDBParameter("@p3", agentid));
                    // Team memberships are replaced, not merged: the target's rows are deleted,
                    // then each source team is inserted with the source's webroleid.
                    DB.ExecuteNonQuery("DELETE FROM htblagentteam WHERE agentid = @p1", DB.NewDBParameter("@p1", agentid));

                    foreach (DataRow dr in teams.Rows)
                    {
                        DB.ExecuteNonQuery("INSERT htblagentteam (agentid, teamid, webroleid) VALUES (@p1,@p2,@p3)", DB.NewDBParameter("@p1", agentid), DB.NewDBParameter("@p2", dr["teamid"]), DB.NewDBParameter("@p3", dr["webroleid"]));
                    }

                    // Four notification settings are copied from the source's agentconfig row when
                    // there is one, otherwise all are set to 1; the target row is updated when it
                    // exists and inserted when it does not.
                    dt = DB.ExecuteDataset("SELECT * FROM htblagentconfig WHERE agentid = @p1", DB.NewDBParameter("@p1", fromAgentid));
                    bool set = DB.ExecuteDataset("SELECT * FROM htblagentconfig WHERE agentid = @p1", DB.NewDBParameter("@p1", agentid)).Rows.Count > 0;
                    if (dt.Rows.Count > 0)
                    {
                        if (set)
                        {
                            DB.ExecuteNonQuery("UPDATE htblagentconfig SET emailonassigned = @p1, emailonagentupdate = @p2, emailonclientupdate = @p3, emailonstatechange = @p4 WHERE agentid = @p5", DB.NewDBParameter("@p1", dt.Rows[0]["emailonassigned"]), DB.NewDBParameter("@p2", dt.Rows[0]["emailonagentupdate"]), DB.NewDBParameter("@p3", dt.Rows[0]["emailonclientupdate"]), DB.NewDBParameter("@p4", dt.Rows[0]["emailonstatechange"]), DB.NewDBParameter("@p5", agentid));
                        }
                        else
                        {
                            DB.ExecuteNonQuery("INSERT htblagentconfig (agentid,emailonassigned,emailonagentupdate,emailonclientupdate,emailonstatechange) VALUES (@p5,@p1,@p2,@p3,@p4)", DB.NewDBParameter("@p1", dt.Rows[0]["emailonassigned"]), DB.NewDBParameter("@p2", dt.Rows[0]["emailonagentupdate"]), DB.NewDBParameter("@p3", dt.Rows[0]["emailonclientupdate"]), DB.NewDBParameter("@p4", dt.Rows[0]["emailonstatechange"]), DB.NewDBParameter("@p5", agentid));
                        }
                    }
                    else
                    {
                        if (set)
                        {
                            DB.ExecuteNonQuery("UPDATE htblagentconfig SET emailonassigned = @p1, emailonagentupdate = @p2, emailonclientupdate = @p3, emailonstatechange = @p4 WHERE agentid = @p5", DB.NewDBParameter("@p1", 1), DB.NewDBParameter("@p2", 1), DB.NewDBParameter("@p3", 1), DB.NewDBParameter("@p4", 1), DB.NewDBParameter("@p5", agentid));
                        }
                        else
                        {
                            DB.ExecuteNonQuery("INSERT htblagentconfig (agentid,emailonassigned,emailonagentupdate,emailonclientupdate,emailonstatechange) VALUES (@p5,@p1,@p2,@p3,@p4)", DB.NewDBParameter("@p1", 1), DB.NewDBParameter("@p2", 1), DB.NewDBParameter("@p3", 1), DB.NewDBParameter("@p4", 1), DB.NewDBParameter("@p5", agentid));
                        }
                    }

                    // The target gets a type 1 assignment exclusion when the source has one,
                    // ignoring an insert error; an exclusion the target already has is left in
                    // place when the source has none.
                    if (DB.ExecuteDataset("SELECT assignexclusionid FROM htblassignexclusions WHERE typeid = @p1 AND type = 1", DB.NewDBParameter("@p1", fromAgentid)).Rows.Count > 0)
                    {
                        try
                        {
                            DB.ExecuteNonQuery("INSERT htblassignexclusions (type, typeid) VALUES (1, @p1)", DB.NewDBParameter("@p1", agentid));
                        }
                        catch
                        {

                        }
                    }

                    // Each custom filter of the source user is duplicated for the target: the
                    // INSERT ... SELECT copies the filter columns with the target id written in as
                    // userid, and the items are copied under the new filter id. The target's own
                    // filters stay, so repeated copies add further duplicates.
                    foreach (DataRow dr in DB.ExecuteDataset("SELECT * FROM htblcustomticketfilters WHERE userid = @p1", DB.NewDBParameter("@p1", user.Rows[0]["userid"])).Rows)
                    {
                        // uid and filterid are integers, so concatenating them into the SQL
                        // inserts nothing but digits.
                        int uid = int.Parse(context.Request["id"].ToString());
                        int filterid;
                        DB.ExecuteInsert(@"INSERT htblcustomticketfilters (title, agents, clients, flagged, datefrom, dateto, spam, userid, assigned, unassigned, related, slaovertime, subscribed) 
                                        SELECT title, agents, clients, flagged, datefrom, dateto, spam, " + uid + @", assigned, unassigned, related, slaovertime, subscribed FROM htblcustomticketfilters
                                        WHERE filterid = @p1", out filterid, DB.NewDBParameter("@p1", dr["filterid"]));
                        DB.ExecuteNonQuery("INSERT htblcustomticketfilteritems (filterid, type, itemid) SELECT " + filterid + @", type, itemid FROM htblcustomticketfilteritems WHERE filterid = @p1", DB.NewDBParameter("@p1", dr["filterid"]));
                    }
                    DB.ExecuteNonQuery("UPDATE htblusers SET ticketssort = @p2 WHERE userid = @p3", DB.NewDBParameter("@p2", user.Rows[0]["ticketssort"]), DB.NewDBParameter("@p3", context.Request["id"]));

                    ret.AddedRows.Add(new string[] { context.Request["id"] });
                }
                else
                {
                    // Preview mode: the active flag is sent as "1" or "0", followed by the
                    // source's role id and its team/webrole pairs.
                    ret.AddedRows.Add(new string[] { bool.Parse(user.Rows[0]["active"].ToString()) ? "1" : "0", user.Rows[0]["permissionid"].ToString() });
                    foreach (DataRow dr in teams.Rows)
                    {
                        ret.AddedRows.Add(new string[] { dr["teamid"].ToString(), dr["webroleid"].ToString() });
                    }
                }

                LoggingController.InsertLogItem(LogTypes.Edit, "Copied configuration from agent '" + fromUsername + "' to agent '" + toUsername + "'. (Users)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["id"] });
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Moves everything that refers to agent agentselect, or to that agent's user, over to the
        /// agent of user id: tickets as sender and as agent, history entries, notes, old ticket
        /// data, default agent of ticket types, schedules, subscriptions, ticket relations, rule
        /// actions and assignment exclusions. The source agent and user themselves are kept.
        /// Afterwards one history entry is written on each moved ticket recording the transfer.
        /// </summary>
        internal static void TransferFromAgent()
        {
            #region Version 5.0

            int fromAgentInt, toAgentInt, userid2int;

            HttpContext context;
            JsReturnObject ret;
            Page page = (Page)HttpContext.Current.Handler;
            context = HttpContext.Current;
            ret = new JsReturnObject();
            try
            {
                #region Old linked info. Needs to be transferred to the new agent
                fromAgentInt = int.Parse(context.Request["agentselect"]);
                // The destination is the agent row of user id; an id without one makes the parse
                // throw.
                toAgentInt = int.Parse(DB.ExecuteScalar("SELECT agentid FROM htblagents WHERE userid = @p1", DB.NewDBParameter("@p1", context.Request["id"])).ToString());
                // The destination must belong to at least one team; when the query finds none,
                // turning its result into an int throws and the catch raises a CustomException
                // with a readable message.
                try
                {
                    int.Parse(DB.ExecuteScalar("SELECT TOP 1 teamid FROM htblagentteam WHERE agentid = @p1", DB.NewDBParameter("@p1", toAgentInt)).ToString());
                }
                catch
                {
                    throw new CustomException("The destination agent requires a team.");
                }
                // userid2int is the user behind the source agent; all user-level references move
                // from it to user id.
                userid2int = int.Parse(DB.ExecuteScalar("SELECT userid FROM htblagents WHERE agentid = @p2", DB.NewDBParameter("@p2", fromAgentInt)).ToString());
                string userid2name = Utils.FixDbNull<string>(DB.ExecuteScalar("Select name from htblUsers  where userid = @userid", DB.NewDBParameter("@userid", userid2int)));
                int useridint = int.Parse(context.Request["id"]);
                string useridname = Utils.FixDbNull<string>(DB.ExecuteScalar("Select name from htblUsers  where userid = @userid", DB.NewDBParameter("@userid", useridint)));

                // The source's ticket ids are captured before the updates rewrite fromuserid and
                // agentid, because afterwards they can no longer be told apart from the
                // destination's own tickets.
                DataTable clients = DB.ExecuteDataset("SELECT ticketid FROM htblticket WHERE fromuserid = @p1", DB.NewDBParameter("@p1", userid2int));
                DataTable agents = DB.ExecuteDataset("SELECT ticketid FROM htblticket WHERE agentid = @p2", DB.NewDBParameter("@p2", fromAgentInt));
                DB.ExecuteNonQuery("UPDATE htblticket SET fromuserid = @p1 WHERE fromuserid = @p2",
                    DB.NewDBParameter("@p1", useridint),
                    DB.NewDBParameter("@p2", userid2int));
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid = @p1 WHERE userid = @p2",
                    DB.NewDBParameter("@p1", useridint),
                    DB.NewDBParameter("@p2", userid2int));
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid2 = @p1 WHERE userid2 = @p2",
                    DB.NewDBParameter("@p1", useridint),
                    DB.NewDBParameter("@p2", userid2int));
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid3 = @p1 WHERE userid3 = @p2",
                    DB.NewDBParameter("@p1", useridint),
                    DB.NewDBParameter("@p2", userid2int));
                DB.ExecuteNonQuery("UPDATE htblticket SET agentid = @p1 WHERE agentid = @p2",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));
                DB.ExecuteNonQuery("UPDATE htblhistory SET agentid = @p1 WHERE agentid = @p2",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));
                DB.ExecuteNonQuery("UPDATE htblhistory SET agentid2 = @p1 WHERE agentid2 = @p2",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));
                DB.ExecuteNonQuery("UPDATE htblnotes SET userid = @p1 WHERE userid = @p2",
                    DB.NewDBParameter("@p1", useridint),
                    DB.NewDBParameter("@p2", userid2int));
                // History entries with typeid 5 hold an agent id in their action column, so those
                // are rewritten as well, with luceneadded reset to 0.
                DB.ExecuteNonQuery("UPDATE htblhistory SET action = @p1, luceneadded = 0 WHERE action = @p2 AND typeid = 5",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));
                DB.ExecuteNonQuery("UPDATE htblticket SET userid_lastnote = @p1 WHERE userid_lastnote = @p2",
                    DB.NewDBParameter("@p1", useridint),
                    DB.NewDBParameter("@p2", userid2int));
                DB.ExecuteNonQuery("UPDATE htbloldticketdata SET userid = @p1 WHERE userid = @p2",
                    DB.NewDBParameter("@p1", useridint),
                    DB.NewDBParameter("@p2", userid2int));
                DB.ExecuteNonQuery("UPDATE htbltickettypes SET agentid = @p1 WHERE agentid = @p2",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));
                #endregion

                #region Schedule...
                // Schedules: where the destination is already in the same schedule the source's
                // row is deleted, otherwise it is reassigned, so no schedule ends up listing the
                // destination twice.
                DataTable dt = DB.ExecuteDataset(@"SELECT * FROM htblscheduleagents WHERE agentid = @p1",
                        DB.NewDBParameter("@p1", fromAgentInt));

                foreach (DataRow dr in dt.Rows)
                {
                    if (DB.ExecuteDataset(@"SELECT scheduleid FROM htblscheduleagents WHERE scheduleid = @p1 AND agentid = @p2",
                        DB.NewDBParameter("@p1", dr["scheduleid"]),
                        DB.NewDBParameter("@p2", toAgentInt)).Rows.Count > 0)
                    {
                        DB.ExecuteNonQuery("DELETE FROM htblscheduleagents WHERE agentid = @p1 AND scheduleid = @p2",
                            DB.NewDBParameter("@p1", fromAgentInt),
                            DB.NewDBParameter("@p2", dr["scheduleid"]));
                    }
                    else
                    {
                        DB.ExecuteNonQuery(@"UPDATE htblscheduleagents SET agentid = @p2 WHERE agentid = @p4 AND scheduleid= @p1",
                        DB.NewDBParameter("@p1", dr["scheduleid"]),
                        DB.NewDBParameter("@p2", toAgentInt),
                        DB.NewDBParameter("@p4", fromAgentInt));
                    }
                }
                #endregion

                DB.ExecuteNonQuery("UPDATE htblhistory SET agentid = @p1 WHERE agentid = @p2",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));
                DB.ExecuteNonQuery("UPDATE htblhistory SET agentid2 = @p1 WHERE agentid2 = @p2",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));
                DB.ExecuteNonQuery("UPDATE htblticketsubscribers SET agentid = @p1 WHERE agentid = @p2",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));
                DB.ExecuteNonQuery("UPDATE htblticketuserrelation SET userid = @p1 WHERE userid = @p2",
                    DB.NewDBParameter("@p1", useridint),
                    DB.NewDBParameter("@p2", userid2int));
                DB.ExecuteNonQuery("UPDATE htblspecialrulesactions SET typeid = @p1 WHERE typeid = @p2 AND [type] = 5",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));
                DB.ExecuteNonQuery("UPDATE htblassignexclusions SET typeid = @p1 WHERE typeid = @p2 AND [type] = 1",
                    DB.NewDBParameter("@p1", toAgentInt),
                    DB.NewDBParameter("@p2", fromAgentInt));

                // Tickets moved as sender get an AgentTransferClient entry and tickets moved as
                // agent an AgentTransferAgent entry, each carrying the destination user as UserID2
                // and the source user as UserID3.
                foreach (DataRow dr in clients.Rows)
                {
                    Dictionary<HistoryItem, object> historyParams = new Dictionary<HistoryItem, object>
                {
                            {HistoryItem.UserID2, useridint},
                            {HistoryItem.UserID3, userid2int}
                        };
                    GARTATRO.Controllers.HistoryController.InsertHistory(HistoryType.AgentTransferClient, (int)(dr["ticketid"] ?? 0), historyParams, 0);
                }

                foreach (DataRow dr in agents.Rows)
                {
                    Dictionary<HistoryItem, object> historyParams = new Dictionary<HistoryItem, object>
                {
                            {HistoryItem.UserID2, useridint},
                            {HistoryItem.UserID3, userid2int}
                        };
                    GARTATRO.Controllers.HistoryController.InsertHistory(HistoryType.AgentTransferAgent, (int)(dr["ticketid"] ?? 0), historyParams, 0);
                }

                LoggingController.InsertLogItem(LogTypes.Edit, "Copied agent information from agent '" + userid2name + "' to agent '" + useridname + "'. (Users)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
                ret.AddedRows.Add(new string[] { context.Request["id"] });
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Completes an email validation by merging the user that currently holds email into user
        /// userid. History, tickets, notes and ticket relations move to userid, the old user row is
        /// deleted, userid takes over the address and its pending verification is removed. Only the
        /// first user with that email is merged; if nobody has it nothing happens and the
        /// verification stays. Nothing is written to the response.
        /// </summary>
        private static void MergeClients()
        {
            #region Version 5.0

            HttpContext context = HttpContext.Current;
            int userid = int.Parse(context.Request["userid"]);
            string email = context.Request["email"];
            DataTable dt = DB.ExecuteDataset("SELECT * FROM htblusers WHERE email = @email", DB.NewDBParameter("@email", email));
            if (dt.Rows.Count != 0)
            {
                DataRow row = dt.Rows[0];

                // Every history user column (userid, userid2, userid3) is moved, each update also
                // resetting luceneadded to 0.
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid = @newUserID, luceneadded = 0 WHERE userid = @oldUserID",
                                                    DB.NewDBParameter("@newUserID", userid),
                                                    DB.NewDBParameter("@oldUserID", row["userid"]));
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid2 = @newUserID, luceneadded = 0 WHERE userid2 = @oldUserID",
                                        DB.NewDBParameter("@newUserID", userid),
                                        DB.NewDBParameter("@oldUserID", row["userid"]));
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid3 = @newUserID, luceneadded = 0 WHERE userid3 = @oldUserID",
                                        DB.NewDBParameter("@newUserID", userid),
                                        DB.NewDBParameter("@oldUserID", row["userid"]));
                DB.ExecuteNonQuery("UPDATE htblticket SET fromuserid = @newUserID WHERE fromuserid = @oldUserID",
                                        DB.NewDBParameter("@newUserID", userid),
                                        DB.NewDBParameter("@oldUserID", row["userid"]));
                DB.ExecuteNonQuery("UPDATE htblnotes SET userid = @newUserID WHERE userid = @oldUserID",
                                        DB.NewDBParameter("@newUserID", userid),
                                        DB.NewDBParameter("@oldUserID", row["userid"]));
                DB.ExecuteNonQuery("UPDATE htblticketuserrelation SET userid = @p1 WHERE userid = @p2",
                                    DB.NewDBParameter("@p1", userid),
                                    DB.NewDBParameter("@p2", row["userid"]));
                // The old row is deleted before the email is copied to userid, so at no point do
                // two users hold the address.
                DB.ExecuteNonQuery("DELETE htblusers WHERE userid =  @userid", DB.NewDBParameter("@userid", row["userid"]));
                DB.ExecuteNonQuery("UPDATE htblusers SET email = @email WHERE userid = @userid", DB.NewDBParameter("@email", email), DB.NewDBParameter("@userid", userid));
                DB.ExecuteNonQuery("DELETE htblemailverification WHERE userid = @userid", DB.NewDBParameter("@userid", userid));

                // Finally, luceneadded is reset on every history entry of tickets the merged user
                // is linked to, as sender, through a relation or as note author.
                DB.ExecuteNonQuery(@"UPDATE htblhistory SET luceneadded = 0 WHERE htblhistory.ticketid in (SELECT ticketid FROM htblticket WHERE fromuserid = @p1) OR 
                                    htblhistory.ticketid IN (SELECT ticketid FROM htblticketuserrelation WHERE userid = @p1) OR 
                                    htblhistory.ticketid IN (SELECT ticketid FROM htblnotes WHERE userid = @p1)", DB.NewDBParameter("@p1", userid));
            }

            #endregion
        }

        /// <summary>
        /// Removes the pending email verification rows of userid; nothing is written to the
        /// response.
        /// </summary>
        internal static void DeleteEmailVerification()
        {
            #region Version 5.0

            int userid = int.Parse(HttpContext.Current.Request["userid"]);
            DB.ExecuteNonQuery("DELETE htblemailverification WHERE userid = @userid", DB.NewDBParameter("@userid", userid));

            #endregion
        }

        /// <summary>
        /// Saves the full profile form for user id: text fields, per-field lock flags, email and
        /// picture, then the teams and leaders when the user is an active agent. The response rows
        /// are the displayed name, the displayed email and the picture value, plus the team list
        /// HTML for agents. Users with both a domain and a username keep their pictures under
        /// userpictures/&lt;domain&gt;/&lt;username&gt;.jpg, others under
        /// helpdesk/pictures/&lt;userid&gt;.jpg, and each location has a Hashtable cache in
        /// application state purged under its own lock.
        /// </summary>
        private static void EditClientData()
        {
            #region Version 5.0

            HttpContext context;
            int userid;
            object lockobj;
            bool lockadd;
            string domain, username, description, address, telephone, mobile, fax, preformalname, email, picture, info;
            DataTable domaindt;
            JsReturnObject ret;
            Hashtable htafiltered, htfiltered;
            int _namelock, _descriptionlock, _addresslock, _telephonelock, _mobilelock, _faxlock, _companylock, _departmentlock, _emaillock, _delpic;
            Hashtable filtered;
            string teams;
            List<string> filteredtodelete, filteredtodelete2, filteredtodelete3, filteredtodelete4;
            string webagentdir, webagentpath, image, word;
            List<int> teamsint;
            DataTable teamDT;

            Page page = (Page)HttpContext.Current.Handler;
            context = HttpContext.Current;
            ret = new JsReturnObject();
            try
            {
                userid = int.Parse(context.Request["id"]);
                description = context.Request["description"];
                address = context.Request["address"];
                telephone = context.Request["telephone"];
                mobile = context.Request["mobile"];
                fax = context.Request["fax"];
                string company = context.Request["company"];
                string department = context.Request["department"];
                picture = context.Request["picture"];
                preformalname = context.Request["displayname"];
                email = context.Request["email"];
                info = context.Request["info"];
                string username1 = Utils.FixDbNull<string>(DB.ExecuteScalar("select name from htblusers where userid = @userid", DB.NewDBParameter("@userid", userid)));

                // A lock flag is 1 when its checkbox key is present in the post at all, whatever
                // its value, and 0 when absent.
                _namelock = context.Request["namelock"] == null ? 0 : 1;
                _descriptionlock = context.Request["descriptionlock"] == null ? 0 : 1;
                _addresslock = context.Request["addresslock"] == null ? 0 : 1;
                _telephonelock = context.Request["telephonelock"] == null ? 0 : 1;
                _mobilelock = context.Request["mobilelock"] == null ? 0 : 1;
                _faxlock = context.Request["faxlock"] == null ? 0 : 1;
                _companylock = context.Request["companylock"] == null ? 0 : 1;
                _departmentlock = context.Request["departmentlock"] == null ? 0 : 1;
                _emaillock = context.Request["emaillock"] == null ? 0 : 1;
                // delimg defaults to "0"; any value that is not a number throws.
                _delpic = int.Parse(context.Request["delimg"] ?? "0");

                // An empty email is filled from the user's directory record, but only when no
                // helpdesk user has that address yet; otherwise the save fails with a plain,
                // logged Exception.
                if (email == "")
                {
                    DataTable dt = DB.ExecuteDataset(@"SELECT tblADusers.Email FROM tblADusers JOIN htblusers ON htblusers.username = tblADusers.Username AND htblusers.userdomain = tblADusers.Userdomain
                                                        WHERE htblusers.userid = @p1 AND tblADusers.Email NOT IN (SELECT email FROM htblusers)", DB.NewDBParameter("@p1", userid));
                    if (dt.Rows.Count > 0)
                    {
                        email = dt.Rows[0][0].ToString();
                    }
                    else
                    {
                        throw new Exception("E-mail must be filled in.");
                    }
                }

                if (DB.ExecuteDataset("SELECT accountid FROM htblemailaccounts WHERE address = @address", DB.NewDBParameter("@address", email)).Rows.Count > 0)
                {
                    throw new CustomException("This email is already used for a helpdesk email account (" + email + ")!", "");
                }

                //old information
                domaindt = DB.ExecuteDataset("SELECT htblusers.userdomain, htblusers.username, tblADusers.Displayname, htblusers.email, tblADusers.Description, tblADusers.Telephone, tblADusers.Fax, tblADusers.Mobile, tblADusers.Company, tblADusers.Department, tblADusers.Street, tblADusers.Zip, tblADusers.City, tblADusers.Country FROM htblusers LEFT JOIN tblADusers ON htblusers.username = tblADusers.Username AND htblusers.userdomain = tblADusers.Userdomain WHERE htblusers.userid = @p1", DB.NewDBParameter("@p1", userid));

                // The uniqueness check excludes the edited user itself.
                if (DB.ExecuteDataset("SELECT userid FROM htblusers WHERE userid <> @p1 AND email = @p2", DB.NewDBParameter("@p1", userid), DB.NewDBParameter("@p2", email)).Rows.Count > 0)
                {
                    throw new CustomException("This email is already in use!", "");
                }


                // domain and username come from the stored row, and Rows[0] throws for an unknown
                // user id; both must be non-empty for the directory picture location to be used.
                domain = domaindt.Rows[0]["userdomain"].ToString();
                username = domaindt.Rows[0]["username"].ToString();

                #region delete picture from cache
                // delimg=1 deletes the picture file and takes precedence over an uploaded picture.
                if (_delpic == 1)
                {
                    if (domain != "" && username != "")
                    {
                        word = context.Server.MapPath("~/" + General.PathCombine("userpictures", domain, username + ".jpg"));
                        File.Delete(word);
                        // Monitor.Enter with ref lockadd records whether the lock was actually
                        // taken, so finally releases it only in that case.
                        lockobj = System.Web.HttpContext.Current.Application["lock_userpictures"];
                        lockadd = false;
                        try
                        {
                            Monitor.Enter(lockobj, ref lockadd);
                            filtered = (Hashtable)System.Web.HttpContext.Current.Application["userpictures"];

                            filteredtodelete = new List<string>();
                            foreach (DictionaryEntry de in filtered)
                            {
                                // Keys are matched by substring: any key containing the
                                // lower-cased file path, or the username directly followed by the
                                // domain, is removed. Matches are collected first because a
                                // Hashtable cannot be changed while it is being enumerated.
                                if (de.Key.ToString().IndexOf(word.ToLowerInvariant()) > -1 || de.Key.ToString().IndexOf(username + domain) > -1)
                                {
                                    filteredtodelete.Add(de.Key.ToString());
                                }
                            }
                            foreach (string s in filteredtodelete)
                            {
                                filtered.Remove(s);
                            }
                            System.Web.HttpContext.Current.Application["userpictures"] = filtered;
                        }
                        finally
                        {
                            if (lockadd)
                            {
                                Monitor.Exit(lockobj);
                            }
                        }
                    }
                    else
                    {
                        // Deletes <userid>.jpg; the cache keys removed are those containing the
                        // posted picture value.
                        File.Delete(context.Server.MapPath("~/helpdesk/pictures\\" + userid + ".jpg"));

                        lockobj = System.Web.HttpContext.Current.Application["lock_hduserpictures"];
                        lockadd = false;
                        try
                        {
                            Monitor.Enter(lockobj, ref lockadd);
                            htafiltered = (Hashtable)System.Web.HttpContext.Current.Application["hduserpictures"];

                            filteredtodelete2 = new List<string>();
                            foreach (DictionaryEntry de in htafiltered)
                            {
                                // IndexOf with an empty picture value returns 0 for every key, so
                                // an empty value clears the whole hduserpictures cache.
                                if (de.Key.ToString().IndexOf(picture) > -1)
                                {
                                    filteredtodelete2.Add(de.Key.ToString());
                                }
                            }
                            foreach (string s in filteredtodelete2)
                            {
                                htafiltered.Remove(s);
                            }
                            System.Web.HttpContext.Current.Application["hduserpictures"] = htafiltered;
                        }
                        finally
                        {
                            if (lockadd)
                            {
                                Monitor.Exit(lockobj);
                            }
                        }
                    }
                }
                else if (picture == "1")
                {
                    // When picture is "1", the current user's temporary upload is moved into
                    // place: directory users get it at userpictures/<domain>/<username>.jpg and
                    // img is then stored empty, others get helpdesk/pictures/<userid>.jpg and img
                    // stores "<userid>.jpg".
                    if (domaindt.Rows[0]["userdomain"].ToString() != "" && domain != "")
                    {
                        webagentdir = "~/" + General.PathCombine("userpictures", domain);
                        if (!Directory.Exists(context.Server.MapPath(webagentdir)))
                        {
                            // The domain folder is created on first use.
                            Directory.CreateDirectory(context.Server.MapPath(webagentdir));
                        }
                        webagentpath = context.Server.MapPath("~/" + General.PathCombine("userpictures", domain, username + ".jpg"));
                        // File.Copy throws when no temporary file exists, which fails the save
                        // before the UPDATE runs.
                        string fn2 = context.Server.MapPath("~/helpdesk/pictures/\\" + User.Current().UserID + "(temp).jpg");

                        File.Copy(fn2, webagentpath, true);
                        File.Delete(fn2);

                        lockobj = System.Web.HttpContext.Current.Application["lock_userpictures"];
                        lockadd = false;
                        try
                        {
                            Monitor.Enter(lockobj, ref lockadd);
                            filtered = (Hashtable)System.Web.HttpContext.Current.Application["userpictures"];

                            filteredtodelete3 = new List<string>();
                            foreach (DictionaryEntry de in filtered)
                            {
                                if (de.Key.ToString().IndexOf(webagentpath.ToLowerInvariant()) > -1 || de.Key.ToString().IndexOf(username + domain) > -1)
                                {
                                    filteredtodelete3.Add(de.Key.ToString());
                                }
                            }
                            foreach (string s in filteredtodelete3)
                            {
                                filtered.Remove(s);
                            }
                            System.Web.HttpContext.Current.Application["userpictures"] = filtered;
                        }
                        finally
                        {
                            if (lockadd)
                            {
                                Monitor.Exit(lockobj);
                            }
                        }

                        picture = "";
                    }
                    else
                    {
                        image = context.Server.MapPath("~/helpdesk/pictures\\" + userid + ".jpg");
                        string fn2 = context.Server.MapPath("~/helpdesk/pictures\\" + User.Current().UserID + "(temp).jpg");

                        File.Copy(fn2, image, true);
                        File.Delete(fn2);
                        picture = userid + ".jpg";

                        lockobj = System.Web.HttpContext.Current.Application["lock_hduserpictures"];
                        lockadd = false;
                        try
                        {
                            Monitor.Enter(lockobj, ref lockadd);
                            htfiltered = (Hashtable)System.Web.HttpContext.Current.Application["hduserpictures"];

                            filteredtodelete4 = new List<string>();
                            foreach (DictionaryEntry de in htfiltered)
                            {
                                if (de.Key.ToString().IndexOf(picture) > -1)
                                {
                                    filteredtodelete4.Add(de.Key.ToString());
                                }
                            }
                            foreach (string s in filteredtodelete4)
                            {
                                htfiltered.Remove(s);
                            }
                            System.Web.HttpContext.Current.Application["hduserpictures"] = htfiltered;
                        }
                        finally
                        {
                            if (lockadd)
                            {
                                Monitor.Exit(lockobj);
                            }
                        }
                    }
                }
                #endregion

                // Every text field is stored as posted, an empty name included, while an empty
                // info is stored as NULL. With delimg=1 or without a new upload, img receives the
                // posted picture value unchanged.
                DB.ExecuteNonQuery(@"UPDATE htblusers SET description = @p1, address = @p2, telephone = @p3, mobile = @p4, fax = @p5, img = @p7, company = @p8, name=@p9, email=@p10, 
                                    department = @p11, info = @p12, nameLock = @p13, descriptionLock = @p14, addressLock = @p15, telephoneLock = @p16, mobileLock = @p17, faxLock = @p18, 
                                    companyLock = @p19, departmentLock = @p20, emailLock = @p21 WHERE userid = @p6",
                DB.NewDBParameter("@p1", description),
                DB.NewDBParameter("@p2", address),
                DB.NewDBParameter("@p3", telephone),
                DB.NewDBParameter("@p4", mobile),
                DB.NewDBParameter("@p5", fax),
                DB.NewDBParameter("@p6", userid),
                DB.NewDBParameter("@p7", picture),
                DB.NewDBParameter("@p8", company),
                DB.NewDBParameter("@p9", preformalname),
                DB.NewDBParameter("@p10", email),
                DB.NewDBParameter("@p11", department),
                DB.NewDBParameter("@p12", (info == "" ? System.DBNull.Value : (object)info)),
                DB.NewDBParameter("@p13", _namelock),
                DB.NewDBParameter("@p14", _descriptionlock),
                DB.NewDBParameter("@p15", _addresslock),
                DB.NewDBParameter("@p16", _telephonelock),
                DB.NewDBParameter("@p17", _mobilelock),
                DB.NewDBParameter("@p18", _faxlock),
                DB.NewDBParameter("@p19", _companylock),
                DB.NewDBParameter("@p20", _departmentlock),
                DB.NewDBParameter("@p21", _emaillock));

                // The displayed name falls back to the directory display name when the posted one
                // is empty. The displayed email is the new one when the email is locked or no
                // email was stored before; otherwise it is the email read before the update.
                ret.AddedRows.Add(new string[] { preformalname == "" ? domaindt.Rows[0]["Displayname"].ToString() : preformalname, _emaillock == 1 || domaindt.Rows[0]["email"].ToString() == "" ? email : domaindt.Rows[0]["email"].ToString(), picture });

                //teams
                if (DB.ExecuteScalar("SELECT TOP 1 CASE WHEN htblagents.active = 1 THEN 1 ELSE 0 END AS isagent FROM htblusers LEFT JOIN htblagents ON htblagents.userid = htblusers.userid WHERE htblusers.userid = @p1", DB.NewDBParameter("@p1", userid)).ToString() == "1")
                {
                    // Only active agents reach this block, so an inactive agent's teams are left
                    // as they are. The user row is already saved here, so a missing team ends in
                    // an error response while the profile changes remain.
                    int agentid = int.Parse(DB.ExecuteScalar("SELECT agentid FROM htblagents WHERE userid = @p1", DB.NewDBParameter("@p1", userid)).ToString());
                    // teams and leaders are comma-separated here, as in EditAgentTeam, and both
                    // keys must be present.
                    teamsint = context.Request["teams"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    List<int> leaders = context.Request["leaders"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

                    if (teamsint.Count == 0)
                    {
                        throw new CustomException("Agents need to belong to at least one team.", "");
                    }

                    AgentController.AlterAgentTeams(agentid, teamsint, leaders);

                    // The team list HTML is rebuilt exactly as in EditAgentTeam.
                    teamDT = DB.ExecuteDataset(@"SELECT htblagentteam.agentid, htblagentteam.teamid, MAX(htblagentteam.webroleid) AS WRI, htblteams.teamname, htblteams.color
                                                    FROM htblagentteam JOIN htblteams ON htblagentteam.teamid = htblteams.teamid
                                                    WHERE (htblagentteam.agentid = @p1) GROUP BY htblagentteam.teamid, htblteams.teamname, htblteams.color, htblagentteam.agentid", DB.NewDBParameter("@p1", agentid));
                    teams = "";
                    foreach (DataRow row in teamDT.Rows)
                    {
                        if (teams != "")
                        {
                            teams += "<li style=\"float: left; color: black;\">,&nbsp;</li>";
                        }

                        teams += "<li style=\"float: left; font-size: 6px; width: 12px; height: 12px; border-radius: 1px; background-color: " + row["color"] + "; color: " + row["color"] + "; margin-top: 1px;\">" + (row["WRI"].ToString() == "2" ? "<img style=\"float: left; margin-left: -1px;\" src=\"" + General.PathPrefix() + "images/crown.png\" alt=\"\" align=\"absbottom\"/>&nbsp;" : "..") + "</li>";
                        teams += "<li style=\"float: left; color: black; margin-left: 1px;\">" + HttpUtility.HtmlEncode(row["teamname"]) + "</li>";
                    }
                    if (teamDT.Rows.Count == 0)
                    {
                        teams = "<span>None</span>";
                    }
                    teams += "<br/>";

                    ret.AddedRows.Add(new string[] { "<ul style=\"list-style: none; padding: 0px; margin: 0px;\">" + teams + "</ul>" });
                }

                // The thumbnail is reset with the stored domain and username, both empty for users
                // without a directory account.
                ThumbImage.ResetUserImage(domain, username, userid);
                ClientController.UpdateClient(userid);

                LoggingController.InsertLogItem(LogTypes.Edit, "Altered user: '" + username1 + "'. (Users)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
            }
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Stores an image posted through the page's FileText control as the current user's
        /// temporary picture, &lt;user id&gt;(temp).jpg under helpdesk/pictures, replacing any
        /// earlier one. .jpg, .png, .gif and .bmp are accepted and written byte for byte under the
        /// .jpg name. On success a script calls closeIframex('1') in the parent window; on failure
        /// the page redirects to itself with the message in the error parameter.
        /// </summary>
        private static void UploadHDUserImage()
        {
            #region Version 5.0  

            HttpContext context = HttpContext.Current;
            FileUpload fileup = (FileUpload)((Page)HttpContext.Current.Handler).FindControl("FileText");
            string errors = "";
            context.Response.Clear();
            if (fileup.PostedFile != null && fileup.PostedFile.ContentLength > 0)
            {
                string extension = System.IO.Path.GetExtension(fileup.FileName).ToLower();
                try
                {

                    #region checks

                    if (extension != ".jpg" && extension != ".png" && extension != ".gif" && extension != ".bmp")
                    {
                        errors += "Only file extension .jpg, .png, .gif and .bmp are allowed.";
                        throw new CustomException(errors);
                    }
                    #endregion

                    string webdir = General.PathPrefix() + "helpdesk\\pictures";
                    if (!Directory.Exists(context.Server.MapPath(webdir)))
                    {
                        Directory.CreateDirectory(context.Server.MapPath(webdir));
                    }
                    string webpath = context.Server.MapPath("~/helpdesk/pictures/" + User.Current().UserID + "(temp).jpg");

                    if (System.IO.File.Exists(webpath))
                    {
                        System.IO.File.Delete(webpath);
                    }

                    int fileLen = fileup.PostedFile.ContentLength;
                    // The whole upload is read into one byte array of ContentLength bytes before
                    // it is written out.
                    byte[] input = new byte[fileLen];
                    fileup.PostedFile.InputStream.Read(input, 0, fileLen);
                    System.IO.FileStream fs2 = new System.IO.FileStream(webpath, System.IO.FileMode.Create);
                    using (fs2)
                    {
                        fs2.Write(input, 0, input.Length);
                        fs2.Flush();
                    }
                    context.Response.Write("<script>window.parent.closeIframex('1');</script>");


                    ClientController.UpdateClient(User.Current().UserID);
                }
                catch (Exception ex)
                {
                    context.Response.Write(ex.Message);
                    context.Response.Redirect("HelpdeskUsersActions.aspx?action=uploadhduserimage&error=" + ex.Message);
                }
            }
            else
            {
                context.Response.Write("Please select an image file.");
                context.Response.Redirect("HelpdeskUsersActions.aspx?action=uploadhduserimage&error=Please select an image file.");
            }

            #endregion
        }

        /// <summary>
        /// Streams a 100 by 100 JPEG preview of the current user's temporary picture. The image is
        /// first scaled so its shorter side is 100 pixels onto a white background and encoded as
        /// JPEG at quality 100 in memory, then drawn at the top-left of a 100 by 100 bitmap, which
        /// cuts off the overflow of the longer side. Example: 400 by 300 becomes 133 by 100 and
        /// keeps its left 100 columns; 300 by 400 becomes 100 by 133 and keeps its top 100 rows.
        /// </summary>
        private static void TempUserPic()
        {
            #region Version 5.0

            dynamic originalImage;
            System.Drawing.Image image1 = null;
            System.Drawing.Size newSize;
            System.Drawing.Bitmap bitmapres = null;
            dynamic g;
            System.Drawing.Imaging.EncoderParameters parameters;
            System.Drawing.Imaging.ImageCodecInfo encoder;
            System.IO.Stream stream;
            System.Drawing.Bitmap bitmap;
            System.Drawing.Imaging.EncoderParameter qualityparameter;
            System.Drawing.Image image;
            System.Drawing.Rectangle rect;
            newSize = new System.Drawing.Size();

            HttpContext context = System.Web.HttpContext.Current;

            context.Response.Clear();
            context.Response.ContentType = "image/jpeg";

            // The JPEG encoder is looked up by MIME type; the same encoder and quality parameter
            // serve both the intermediate and the final save.
            encoder = GetEncoder("image/jpeg");

            parameters = new System.Drawing.Imaging.EncoderParameters(1);

            qualityparameter = new System.Drawing.Imaging.EncoderParameter(
                System.Drawing.Imaging.Encoder.Quality, 100L);
            parameters.Param[0] = qualityparameter;
            // Without an uploaded temporary picture FromFile throws, and nothing in this handler
            // catches it.
            image1 = System.Drawing.Image.FromFile(context.Server.MapPath(General.PathPrefix() + "helpdesk\\pictures\\" + User.Current().UserID + "(temp).jpg"));
            newSize = NewthumbSize(image1.Width, image1.Height, 100);
            bitmapres = new System.Drawing.Bitmap(newSize.Width, newSize.Height);
            originalImage = System.Drawing.Graphics.FromImage(bitmapres);
            originalImage.Clear(System.Drawing.Color.White);
            originalImage.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            originalImage.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            originalImage.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            originalImage.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            originalImage.DrawImage(
                image1, 0, 0, bitmapres.Width,
                bitmapres.Height);
            // The source image is disposed as soon as it has been drawn, releasing the lock
            // FromFile keeps on the temporary file.
            image1.Dispose();
            image1 = null;
            stream = new System.IO.MemoryStream();
            bitmapres.Save(stream, encoder, parameters);

            image = System.Drawing.Image.FromStream(stream);

            rect = new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), new System.Drawing.Size(100, 100));
            bitmap = new System.Drawing.Bitmap(rect.Width, rect.Height);
            g = System.Drawing.Graphics.FromImage(bitmap);

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            // Draws the scaled image at the origin; anything outside the 100 by 100 bitmap is
            // clipped.
            g.DrawImage(
                image, 0, 0);
            bitmap.Save(context.Response.OutputStream, encoder, parameters);
            originalImage.Dispose();
            originalImage = null;
            #endregion
        }

        /// <summary>
        /// Returns the first installed GDI+ encoder whose MIME type matches, ignoring case, or null
        /// when none does.
        /// </summary>
        private static System.Drawing.Imaging.ImageCodecInfo GetEncoder(string mimeType)
        {
            System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();

            foreach (System.Drawing.Imaging.ImageCodecInfo codec in codecs)
            {
                if (codec.MimeType.ToLowerInvariant() == mimeType.ToLowerInvariant())
                {
                    return (codec);
                }
            }
            return (null);
        }

        /// <summary>
        /// Scales both sides by the factor that brings the shorter side to currentsize; for a
        /// square or portrait image the width is used. Example: 400 by 300 with size 100 gives
        /// ratio 100/300 and Size(133, 100), because Convert.ToInt32 rounds 133.33 to 133.
        /// </summary>
        private static System.Drawing.Size NewthumbSize(int currentwidth, int currentheight, int currentsize)
        {
            decimal ratio;
            ratio = 0;
            if (currentheight < currentwidth)
            {
                ratio = currentsize / Convert.ToDecimal(currentheight);
            }
            else
            {
                ratio = currentsize / Convert.ToDecimal(currentwidth);
            }

            return new System.Drawing.Size(Convert.ToInt32(currentwidth * ratio), Convert.ToInt32(currentheight * ratio));
        }

        /// <summary>
        /// Checks a team choice and returns it as [teams, leaders], each list joined with ';'
        /// instead of ',' ("3,7" becomes "3;7"), the form ChangeUserFunction parses. An empty teams
        /// value is refused. For type=promote with a uid it also stores the chosen agentrole,
        /// refusing "0", and the posted email when not empty.
        /// </summary>
        private static void SelectTeams()
        {
            #region Version 5.0

            string teams, leaders;
            HttpContext context = HttpContext.Current;
            JsReturnObject ret = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            try
            {
                teams = "";
                leaders = "";

                // A missing teams key passes this test, since null is not "", and then throws in
                // Split, ending in the logged error path.
                if (context.Request["teams"] != "")
                {
                    string[] s = context.Request["teams"].Split(',');
                    if (s.Length == 0)
                    {
                        throw new CustomException("Agents need to belong to at least one team.", "");
                    }
                    foreach (string s2 in s)
                    {
                        if (teams != "")
                        {
                            teams += ";";
                        }
                        teams += s2;
                    }
                }
                else
                {
                    throw new CustomException("Agents need to belong to at least one team.", "");
                }

                if (context.Request["leaders"] != "")
                {
                    foreach (string s2 in context.Request["leaders"].Split(','))
                    {
                        if (leaders != "")
                        {
                            leaders += ";";
                        }
                        leaders += s2;
                    }
                }

                ret.AddedRows.Add(new string[] { teams, leaders });

                if (context.Request["type"] != null && context.Request["type"] == "promote" && context.Request["uid"] != null)
                {
                    if (context.Request["agentrole"] == "0")
                    {
                        throw new CustomException("Agents need to have a role assigned.", "");
                    }
                    DB.ExecuteNonQuery("UPDATE htblusers SET RoleID = @p1 WHERE userid = @p2", DB.NewDBParameter("@p1", context.Request["agentrole"]), DB.NewDBParameter("@p2", context.Request["uid"]));

                    if (context.Request["email"] != null && context.Request["email"] != "")
                    {
                        DB.ExecuteNonQuery("UPDATE htblusers SET email = @p1 WHERE userid = @p2", DB.NewDBParameter("@p1", context.Request["email"]), DB.NewDBParameter("@p2", context.Request["uid"]));
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Deletes a user only when nothing refers to it. It refuses while the user belongs to an
        /// SLA, listing those SLAs; while its agent has tickets, history as agentid or agentid2, an
        /// assignment exclusion, or is a ticket type's default agent; and while the user is a
        /// ticket sender, note author, history userid, ticket relation or last note author, or
        /// history userid2 on entries whose typeid is not 45.
        /// </summary>
        private static void DelUser()
        {
            #region Version 5.0

            int userid1;
            JsReturnObject ret;
            DataTable dt;
            int agentid;
            Page page = (Page)HttpContext.Current.Handler;
            DataTable agentdt;
            HttpContext context = System.Web.HttpContext.Current;
            ret = new JsReturnObject();
            try
            {
                userid1 = int.Parse(context.Request["userid"]);


                dt = DB.ExecuteDataset("SELECT DISTINCT htblsla.name FROM htblsla INNER JOIN htblslausers ON htblslausers.slaid = htblsla.slaid WHERE htblslausers.userid = @userid", DB.NewDBParameter("@userid", userid1));
                if (dt.Rows.Count > 0)
                {
                    // SLA names are HTML-encoded into a list, and the plural "s" is added when
                    // there are two or more.
                    throw new CustomException("Please remove this user from the following SLA" + (dt.Rows.Count > 1 ? "s" : "") + " first: <ul><li>" + String.Join("</li><li>", dt.AsEnumerable().Select(x => HttpUtility.HtmlEncode(x["name"].ToString())).ToList()) + "</li>", "");
                }

                string username = Utils.FixDbNull<string>(DB.ExecuteScalar("select name from htblusers where userid = @userid", DB.NewDBParameter("@userid", userid1)));

                #region agent delete are part from agent
                agentdt = DB.ExecuteDataset("SELECT agentid FROM htblagents WHERE userid = @p1", DB.NewDBParameter("@p1", userid1));
                if (agentdt.Rows.Count > 0)
                {
                    agentid = (int)agentdt.Rows[0][0];
                    if (DB.ExecuteDataset(@"SELECT agentid AS AAA FROM htblticket WHERE agentid = @p1 UNION
                                                SELECT agentid AS AAA FROM htblhistory WHERE agentid = @p1 OR agentid2 = @p1 UNION
                                                SELECT typeid AS AAA FROM htblassignexclusions WHERE typeid = @p1", DB.NewDBParameter("@p1", agentid)).Rows.Count > 0)
                    {
                        throw new CustomException("Transfer this agent's data to a different agent first.");
                    }
                    if (DB.ExecuteDataset(@"SELECT agentid AS AAA FROM htbltickettypes WHERE agentid = @p1", DB.NewDBParameter("@p1", agentid)).Rows.Count > 0)
                    {
                        throw new CustomException("This agent is set as a default agent for a tickettype. Alter the default agent first.");
                    }


                }
                #endregion

                if (DB.ExecuteDataset(@"SELECT fromuserid AS AAA FROM htblticket WHERE fromuserid = @p1 UNION 
                                                    SELECT userid AS AAA FROM htblnotes WHERE userid = @p1 UNION
                                                    SELECT userid AS AAA FROM htblhistory WHERE userid = @p1 OR (userid2 = @p1 AND typeid <> 45) UNION
                                                    SELECT userid AS AAA FROM htblticketuserrelation WHERE userid = @p1 UNION
                                                    SELECT userid_lastnote AS AAA FROM htblticket WHERE userid_lastnote = @p1", DB.NewDBParameter("@p1", userid1)).Rows.Count > 0)
                {
                    throw new CustomException("Transfer this user's data to a different user first.");
                }

                // References held only as userid3 do not block the delete: those entries get
                // userid2 copied into userid3 and luceneadded reset before the user row goes.
                DB.ExecuteNonQuery("UPDATE htblhistory SET userid3 = userid2, luceneadded = 0 WHERE userid3 = @p1", DB.NewDBParameter("@p1", userid1));
                DB.ExecuteNonQuery("DELETE FROM htblusers WHERE userid = @p1", DB.NewDBParameter("@p1", userid1));
                // The agent cache entry is removed when the user had an agent row, followed by the
                // client cache entry.
                if (agentdt.Rows.Count > 0)
                {
                    AgentController.DeleteAgent((int)agentdt.Rows[0][0]);
                }
                ClientController.DeleteClient(userid1);

                LoggingController.InsertLogItem(LogTypes.Remove, "Deleted user :'" + username + "' (Users)", User.Current());
            }
            catch (Exception e)
            {
                if (e.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(e, "");
                }
                ret.Error = true;
                ret.Emsg = e.Message;

            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());

            #endregion
        }

        /// <summary>
        /// Replaces the members of role id with the '|||'-separated names in selectedgroups,
        /// dropping empty entries, and returns an HTML-encoded summary of at most three names. On
        /// success Emsg is "1" when this role got members or any cached role has members, otherwise
        /// "0"; on failure it holds the error message.
        /// </summary>
        public static void ChangeMembers()
        {
            #region Version 5.0

            JsReturnObject ret;
            int roleid;
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = System.Web.HttpContext.Current;
            ret = new JsReturnObject();
            string webrolename;
            try
            {
                roleid = int.Parse(context.Request["id"]);
                string[] groups = context.Request["selectedgroups"].Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);

                DB.ExecuteNonQuery("DELETE FROM tsysRoleMembers WHERE RoleID = @roleid", DB.NewDBParameter("@roleid", roleid));
                int i = 0;
                webrolename = "";
                foreach (string s in groups)
                {
                    DB.ExecuteNonQuery("INSERT tsysRoleMembers (RoleID, Member) VALUES (@roleid, @member)", DB.NewDBParameter("@roleid", roleid), DB.NewDBParameter("@member", s));

                    // Summary trace for members A, B, C, D, E: i=0 gives "A", i=1 "A, B", i=2 "A,
                    // B, C", i=3 appends ", ...", and later members add nothing because i stops at
                    // 4.
                    if (i < 4)
                    {
                        if (i != 0)
                        {
                            webrolename += ", ";
                        }

                        if (i == 3)
                        {
                            webrolename += "...";
                        }
                        if (i < 3)
                        {
                            webrolename += s;
                        }
                        
                        i++;
                    }
                }

                // The cache is refreshed before the membership test, so the cached roles already
                // reflect this change.
                WebroleController.UpdateWebRole(roleid);

                if (webrolename != "" || WebroleController.GetCachedWebRoles().Any(x => x.Value.Members.Count > 0))
                {
                    ret.Emsg = "1";
                }
                else
                {
                    ret.Emsg = "0";
                }

                ret.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(webrolename) });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex, "");
                }
                ret.Error = true;
                ret.Emsg = ex.Message;
            }
            page.Response.Clear();
            page.Response.Write(ret.GetJson());
            #endregion
        }
    }
}
