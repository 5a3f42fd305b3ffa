/*
 * Serves the help desk e-mail configuration page. Load checks the configuration-edit permission,
 * reads the request's action value and hands off to one private static handler per action. The
 * handlers cover mail accounts and their aliases, e-mail setup fields, incoming filters, e-mail
 * templates, ticket dispatching rules and automatic ticket closing rules. Most handlers read form
 * fields from HttpContext.Current, change rows through DB, write an audit entry with
 * LoggingController, call UpdateController.Update for the matching configuration item and write a
 * JsReturnObject as JSON. Shared state lives in Application entries (credential encryption
 * settings and the cached filter regex) and in the template and closing-rule controllers, which
 * handlers refresh after saving.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Extensions;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Resources;
using GARTATRO.Models;
using GARTATRO.WS.Exclude;
using Newtonsoft.Json;
using Rebex.Net;

namespace GARTATRO.CF
{
    /// <summary>
    /// Holds no fields, so each handler works only from HttpContext.Current, the database and
    /// Application entries. Most handlers follow one shape: read form values, validate, write rows,
    /// log, signal UpdateController, then write a JsReturnObject. CustomException messages are
    /// meant for the user, and any other exception also goes to the error log.
    /// </summary>
    public class HelpdeskEmailActions
    {        
        /// <summary>
        /// sender and e are not read, because the request carries everything through its action
        /// value and form fields. The permission check runs before the switch, so it covers every
        /// action, including lookups that only read data such as getdata and typesnotinstate. An
        /// action name that the switch does not list gets no body from this method.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            // Page is needed for IsPostBack and Response. The cast assumes the current handler is
            // a Page, and any other handler type makes it throw before the permission check runs.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // Every action in this handler requires the configuration-edit permission.
            User.Current().CheckRoleRedirect(Permission.EditConfiguration);

            // The action name picks a handler. Each handler writes its own JSON response, and
            // unknown actions write nothing.
            switch (context.Request["action"])
            {
                // RefreshMailServers runs after the account handler returns, whether or not that
                // handler reported an error.
                case "addemailaccount":
                    if (page.IsPostBack)
                        AddEmailAccount();
                    // The server list is refreshed even on a non-postback request to this action,
                    // not only after an edit.
                    GARTATRO.WS.HelpdeskActions.RefreshMailServers();
                    break;
                // Deleting has no postback check, so any request that carries this action and an
                // accountid deletes that account.
                case "deleteemailaccount":
                    DeleteAccount();                    
                    GARTATRO.WS.HelpdeskActions.RefreshMailServers();
                    break;
                case "editemailaccount":
                    if (page.IsPostBack)
                        EditAccount();
                    GARTATRO.WS.HelpdeskActions.RefreshMailServers();
                    break;
                // emailaccounts is the action name for the inline rename of an account's display
                // name in the accounts table. Like the other account actions, it refreshes the
                // mail servers.
                case "emailaccounts":
                    ChangeAccountName();
                    GARTATRO.WS.HelpdeskActions.RefreshMailServers();
                    break;
                // The settings, filter, template and rule actions do not call RefreshMailServers.
                // Their handlers signal UpdateController themselves.
                case "editsetting":
                    EditSetting();
                    break;
                case "addfilter":
                    AddFilter();
                    break;
                case "deletefilter":
                    DeleteFilter();
                    break;
                case "editfilter":
                    EditFilter();
                    break;
                // testemailaccounts reports the stored status of each account without connecting.
                // testemailaccount, further down, runs a live IMAP and SMTP test with the
                // submitted settings.
                case "testemailaccounts":
                    TestEmailAccounts();
                    break;
                // This action name is matched case-sensitively, like the rest. Its handler clears
                // every account's lasttried and writes no JSON body.
                case "testEmailSettings":
                    UpdateHelpDeskMailConfig();
                    break;
                case "changedefaultaccount":
                    ChangeDefaultAccount();
                    GARTATRO.WS.HelpdeskActions.RefreshMailServers();
                    break;
                // Both table ids map to the inline template rename, so the editable name cell of
                // either table posts here.
                case "tbltemplates":
                case "tbltemplates2":
                    EditTemplate();
                    break;
                // The two template text actions and addtemplate run only on postback, so a plain
                // request with these names does nothing.
                case "changetemplatetext":
                    if (page.IsPostBack)
                        ChangeTemplateText();
                    break;
                case "changetemplatetextin":
                    if (page.IsPostBack)
                        ChangeTemplateTextIN();
                    break;
                case "addtemplate":
                    if (page.IsPostBack)
                        AddTemplate();
                    break;
                case "deltemplate":
                    DeleteTemplate();
                    break;
                case "typesnotinstate":
                    TypesNotInState();
                    break;
                case "unfilledstates":
                    UnfilledStates();
                    break;
                // Actions with the CHK prefix toggle a checkbox column in the named table:
                // CHKtbltemplates for templates and CHKtbldispatching for dispatching rules.
                case "CHKtbltemplates":
                    CHKtbltemplates();
                    break;
                case "prioritynotused":
                    PriorityNotUsed();
                    break;
                // This action answers with a file download, or with a 404, rather than with JSON.
                case "getemailtemplateattachment":
                    GetEmailTemplateAttachment();
                    break;
                case "testemailaccount":
                    TestEmailAccount();
                    break;
                case "addrule":
                    if (page.IsPostBack)
                        AddRule();
                    break;
                case "getdata":
                    GetData();
                    break;
                case "deleterule":
                    DeleteRule();
                    break;
                // tbldispatching is the inline edit of a dispatching rule's name and follows its
                // table id, as tbltemplates does for templates.
                case "tbldispatching":
                    EditRuleName();
                    break;
                case "editrule":
                    if (page.IsPostBack)                    
                        EditRule();
                    break;
                case "dispatchingsort":
                    DispatchingSort();
                    break;
                case "CHKtbldispatching":
                    EnableDispatching();
                    break;
                // The automatic closing actions come in two kinds. Form posts (add, alter types)
                // need a postback, and table edits (times, rename, delete) run on any request.
                case "addautomaticclose":
                    if (page.IsPostBack)
                        AddAutomaticClose();
                    break;
                case "autoclosechange":
                    AutoCloseChange();
                    break;
                case "alterautoclosetypes":
                    if (page.IsPostBack)
                        AlterAutocloseTypes();
                    break;
                case "deleteautomaticclose":
                    DeleteAutomaticclose();
                    break;
                // These two lookups do for closing rules what typesnotinstate and unfilledstates
                // do for templates.
                case "actypesnotinstate":
                    ACTypesNotInState();
                    break;
                case "acunfilledstates":
                    ACUnfilledStates();
                    break;
                case "tblautomaticclose":
                    TblAutomaticClose();
                    break;
            }
        }

        #region events

        /// <summary>
        /// Creates a mail account from the add form. It first checks the aliases and the address
        /// against existing accounts, aliases and help desk users, and checks that each enabled
        /// direction is complete. All validation happens before any row is written. On success it
        /// answers with one table row for the new account. On failure it answers with Error set and
        /// the message in Emsg.
        /// </summary>
        private static void AddEmailAccount()
        {
            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;

            // One return object collects either the new row or the error and is written once, at
            // the end.
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                // CredentialEncryption comes from an Application entry. Its algorithm encrypts the
                // passwords, and its hash is stored beside them in PasswordKeyHash. If the entry
                // is absent, reading its members throws and the failure is logged.
                PasswordEncryption pwdEncrypt = ((CredentialEncryption) context.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                int? hash = ((CredentialEncryption)context.Application["CredentialEncryption"]).credentialEncryptionHash;


                // Incoming settings come from the unsuffixed fields (mailserver, ssl,
                // authentication, username, password, serverport, protocol). Outgoing settings
                // come from SMTPserver, SMTPport and the fields suffixed 2. The two server names
                // are read without a default.
                string SMTPserver = context.Request["SMTPserver"];
                string mailserver = context.Request["mailserver"];
                // address and displayname are trimmed straight away, so both fields must be in the
                // request. Without them the call fails and is logged as an unexpected error rather
                // than shown as a validation message.
                string address = context.Request["address"].Trim();
                string displayname = context.Request["displayname"].Trim();
                // ssl, protocol, protocol2 and ssl2 go through int.Parse and must be numeric. The
                // ports use TryParse instead, so an empty or non-numeric port becomes 0, which the
                // later completeness checks treat as missing.
                int ssl = int.Parse(context.Request["ssl"]);
                // A checkbox counts as ticked only for the exact value "on", which a browser sends
                // for a checked box that has no value attribute. An absent field gives 0.
                int authentication = (context.Request["authentication"] ?? "") == "on" ? 1 : 0;
                string username = context.Request["username"] ?? "";
                String password = (context.Request["password"] ?? "");
                int smtpport = 0;
                int.TryParse(context.Request["SMTPport"], out smtpport);
                int serverport = 0;
                int.TryParse(context.Request["serverport"], out serverport);
                int protocol = int.Parse(context.Request["protocol"]);
                int protocol2 = int.Parse(context.Request["protocol2"]);
                // Folder names default to empty and are trimmed, so a field holding only spaces
                // counts as empty in the checks below.
                string inboxfolders = (context.Request["inboxfolders"] ?? "").Trim();
                string archivefolder = (context.Request["archivefolder"] ?? "").Trim();
                string ignoredfolder = (context.Request["ignoredfolder"] ?? "").Trim();
                int ssl2 = int.Parse(context.Request["ssl2"]);
                int authentication2 = (context.Request["authentication2"] ?? "") == "on" ? 1 : 0;
                string username2 = context.Request["username2"] ?? "";
                String password2 = (context.Request["password2"] ?? "");
                // noincomingmail and nooutgoingmail switch a direction off. When one is set, that
                // direction's fields are not required, but they are still stored as sent.
                int noincomingmail = (context.Request["noincomingmail"] ?? "") == "on" ? 1 : 0;
                int nooutgoingmail = (context.Request["nooutgoingmail"] ?? "") == "on" ? 1 : 0;


                // aliasteller is the highest alias index the form used, so the loop is inclusive.
                // Indexes whose field was removed arrive empty and are skipped.
                int aliascount = int.Parse(context.Request["aliasteller"] ?? "0");

                // Each alias is a two-element array: index 0 is the display name and index 1 is
                // the e-mail address. The insert below relies on this order.
                var aliases = new List<string[]>();
                for (var i = 0; i <= aliascount; i++)
                {
                    // Field names carry the index, so i = 2 reads aliasemail2 and aliasemailname2.
                    var aliasemail = context.Request["aliasemail" + i];
                    var aliasname = context.Request["aliasemailname" + i];
                    // An empty address skips the index, including indexes the form never sent.
                    if (string.IsNullOrEmpty(aliasemail)) continue;
                    // An alias equal to the account address, or a repeat of an earlier alias, is
                    // dropped silently rather than rejected. Comparison ignores case and outer
                    // spaces.
                    if (address.ToLowerInvariant() != aliasemail.ToLowerInvariant().Trim() && aliases.All(x => x[1].ToLowerInvariant().Trim() != aliasemail.ToLowerInvariant().Trim()))
                    {
                        // An alias without its own name takes the account's display name.
                        aliases.Add(new[] { string.IsNullOrEmpty(aliasname) ? displayname : aliasname.Trim(), aliasemail.Trim() });
                    }
                }
                
                // All four checks compare case-insensitively. An address or alias may not collide
                // with any account address or any existing alias, in either direction.
                var allEmails = DB.ExecuteDataset("SELECT address FROM htblemailaccounts")
                    .AsEnumerable().Select(y => y[0].ToString()).ToList();

                // Example: if an existing account address differs from a typed alias only in
                // letter case, that address is listed here and the add fails. The message shows
                // the address as it is stored.
                var usedAliases = allEmails.Where(x => aliases.Any(y => y[1].ToLowerInvariant() == x.ToLowerInvariant())).ToList();
                if (usedAliases.Count > 0)
                {
                    // The message carries list markup for the client to render, with one list item
                    // per clashing address.
                    throw new Exceptions.CustomException("The following aliases are in use as an E-mail account address: <ul><li>" + String.Join("</li><li>", usedAliases) + "</li></ul>");
                }

                // Stored aliases are trimmed as they are read, while account addresses are
                // compared as stored.
                var assignedAddresses = DB.ExecuteDataset("SELECT email FROM htblemailaccountaliases").AsEnumerable()
                    .Select(x => x[0].ToString().Trim()).ToList();

                // This list holds the stored spellings of existing aliases that match a new alias.
                var unavailableAliases = assignedAddresses.Where(x => aliases.Any(y => x.ToLowerInvariant() == y[1].ToLowerInvariant())).ToList();
                if (unavailableAliases.Count > 0)
                {
                    throw new Exceptions.CustomException("The following aliases are already in use: <ul><li>" + String.Join("</li><li>", unavailableAliases) + "</li></ul>");
                }

                // currentemails is the same list as allEmails, so no second query is made.
                var currentemails = allEmails;
                // Checks the new account address itself against all existing account addresses,
                // ignoring case.
                if (currentemails.Any(x => x.ToLowerInvariant() == address.ToLowerInvariant()))
                {
                    throw new Exceptions.CustomException("The new E-mail account's E-mail address is already in use by another E-mail account.");
                }

                // An address already used as an alias of any account is refused as well, so one
                // address cannot be both an account and an alias.
                if (assignedAddresses.Any(x => x.ToLowerInvariant() == address.ToLowerInvariant()))
                {
                    throw new Exceptions.CustomException("The new E-mail account's E-mail address is already in use as an alias.");
                }

                // The first account ever created becomes the default.
                int firstaccount = (DB.ExecuteDataset("SELECT accountid FROM htblemailaccounts", new IDbDataParameter[] { }).Rows.Count == 0) ? 1 : 0;
                // An account address may not match any help desk user's e-mail address. The
                // message is HTML-encoded because it includes the user name and is shown as HTML.
                DataTable usedEmailAddressUserDataTable = DB.ExecuteDataset("SELECT name FROM htblusers WHERE email = @email", new IDbDataParameter[] { DB.NewDBParameter("@email", address) });

                // The same filter is queried twice: the earlier query supplies the user's name for
                // the message, and this one decides whether to fail. Matching uses SQL equality,
                // so the database collation decides whether case matters, unlike the C# checks
                // above.
                var currentusermails = DB.ExecuteDataset("SELECT email FROM htblusers WHERE email = @email",
                    new IDbDataParameter[] { DB.NewDBParameter("@email", address) });
                if (currentusermails.Rows.Count > 0)
                {
                    throw new Exceptions.CustomException(HttpUtility.HtmlEncode("Help desk e-mail address " + address + " is also assigned to helpdesk user " +
                        usedEmailAddressUserDataTable.Rows[0]["name"] + ", which can lead to issues. Please either choose a different help desk e-mail address "
                        + "or change the assigned e-mail address of user " + usedEmailAddressUserDataTable.Rows[0]["name"] + " under Configuration\\User Access & Roles."));
                }

                // noincomingmail is 0 when its box is clear, so the incoming fields are checked
                // only when incoming mail is on.
                if (noincomingmail == 0)
                {
                    // When incoming mail is enabled, a port is required unless the protocol is 3,
                    // and all three folders must be set.
                    if (mailserver == "" || (protocol != 3 && serverport == 0) || (inboxfolders == "" || archivefolder == "" || ignoredfolder == ""))
                    {
                        // The <u> tag underlines the direction in the message, which the client
                        // shows as HTML.
                        throw new Exceptions.CustomException("Not all <u>incoming</u> mail fields are filled in.");
                    }
                }

                // The outgoing check mirrors the incoming one, but there are no folder fields to
                // check.
                if (nooutgoingmail == 0)
                {
                    // When outgoing mail is enabled, a port is required unless protocol2 is 2.
                    if (SMTPserver == "" || (protocol2 != 2 && smtpport == 0))
                    {
                        throw new Exceptions.CustomException("Not all <u>outgoing</u> mail fields are filled in.");
                    }
                }

                // At least one direction must stay enabled and configured.
                if (mailserver == "" && SMTPserver == "" || (noincomingmail == 1 && nooutgoingmail == 1))
                {
                    // The condition groups as (both server names empty) or (both directions
                    // switched off), because && binds tighter than ||.
                    throw new Exceptions.CustomException("Incoming <u>or</u> outgoing E-mail settings need to be filled in.");
                }

                // Inbox folders are entered separated by semicolons. Names are compared trimmed
                // and case-insensitively, so "INBOX; inbox" counts as a duplicate. Archive and
                // ignored folders must differ from each other and from every inbox folder.
                var folders = inboxfolders.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim().ToLowerInvariant()).ToArray();

                // Example: "Inbox; Support ;inbox" gives inbox, support and inbox. That is three
                // names but only two distinct ones, so the request fails.
                if (folders.Distinct().Count() != folders.Count())
                {
                    throw new Exceptions.CustomException("Inbox folders should have different names.");
                }
                // archivefolder and ignoredfolder were trimmed when read and are lowered here, so
                // they are compared the same way the folder list was normalised.
                if (folders.Contains(archivefolder.ToLowerInvariant()))
                {
                    throw new Exceptions.CustomException("Archive folder and inbox folder(s) should have different names.");
                }
                if (folders.Contains(ignoredfolder.ToLowerInvariant()))
                {
                    throw new Exceptions.CustomException("Ignored folder and inbox folder(s) should have different names.");
                }
                // The non-empty guard lets the archive and ignored folders both stay empty, which
                // can happen when incoming mail is off.
                if (archivefolder != "" && archivefolder.ToLowerInvariant() == ignoredfolder.ToLowerInvariant())
                {
                    throw new Exceptions.CustomException("Archive folder and ingnored folder should have different names.");
                }

                // acctid receives the new account's id from ExecuteInsert. It keys the alias rows
                // and the response row.
                int acctid;

                // Passwords are stored encrypted with the current algorithm, together with its key
                // hash, so they can be decrypted later. An empty password is stored as an empty
                // string, not encrypted. The ignored folder is stored in the trashfolder column.
                DB.ExecuteInsert(@"INSERT INTO htblemailaccounts(SMTPserver, incomingmailserver, address,displayname,sslincoming, authenticationincoming, usernameincoming, passwordincoming, SMTPport, 
                                serverport, [default], protocol, inboxfolders, archivefolder, trashfolder, PasswordKeyHash, ssloutgoing, authenticationoutgoing, usernameoutgoing, 
                                passwordoutgoing, noincoming, nooutgoing, protocoloutgoing) 
                                VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@hash,@p17,@p18,@p19,@p20,@p21,@p22, @protocolOutgoing)", out acctid,
                    DB.NewDBParameter("@p1", SMTPserver), DB.NewDBParameter("@p2", mailserver), DB.NewDBParameter("@p3", address), DB.NewDBParameter("@p4", displayname),
                    DB.NewDBParameter("@p5", ssl), DB.NewDBParameter("@p6", authentication), DB.NewDBParameter("@p7", username), DB.NewDBParameter("@p8", password == "" ? "" : pwdEncrypt.EncodePassword(password)), DB.NewDBParameter("@p9", smtpport),
                    DB.NewDBParameter("@p10", serverport), DB.NewDBParameter("@p11", firstaccount), DB.NewDBParameter("@p12", protocol), DB.NewDBParameter("@p13", inboxfolders),
                    DB.NewDBParameter("@p14", archivefolder), DB.NewDBParameter("@p15", ignoredfolder), DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash),
                    DB.NewDBParameter("@p17", ssl2), DB.NewDBParameter("@p18", authentication2), DB.NewDBParameter("@p19", username2), DB.NewDBParameter("@p20", password2 == "" ? "" : pwdEncrypt.EncodePassword(password2)), DB.NewDBParameter("@p21", noincomingmail),
                        DB.NewDBParameter("@p22", nooutgoingmail), DB.NewDBParameter("@protocolOutgoing", protocol2));

                // Aliases are written after the account row, because each alias row needs acctid.
                foreach (var alias in aliases)
                {
                    DB.ExecuteNonQuery("INSERT htblemailaccountaliases (accountid, displayname, email) VALUES (@accountid, @displayname, @email)",
                        DB.NewDBParameter("@accountid", acctid), DB.NewDBParameter("@displayname", alias[0]), DB.NewDBParameter("@email", alias[1]));
                }
                
                // displayname is also passed as the log item's name.
                LoggingController.InsertLogItem(ActionType.Insert, "Added new 'E-mail account' with displayname '" + displayname + "'. (E-mail account)", displayname, User.Current());

                // PathPrefix gives the site prefix used in the image and link URLs of the row
                // below.
                string filesargentfolder = General.PathPrefix();
                // Row sent back to the account table: id, name, three spinner placeholders for
                // status, an online icon, an edit link and a translation link.
                string[] newemailaccount = new string[] { acctid.ToString(), displayname, "<img alt=\"\" src=\"" + filesargentfolder + "img/spinnerSmall.gif\"/>", "<img alt=\"\" src=\"" + filesargentfolder + "img/spinnerSmall.gif\"/>", "<img alt=\"\" src=\"" + filesargentfolder + "img/spinnerSmall.gif\"/>", "<img src=\"" + filesargentfolder + "images/online.png\" style=\"margin: 0 auto;\"/>", "<a href=\"#\" class=\"editemailaccount\" rel=\"" + acctid + "\"><img alt=\"\" src=\"" + filesargentfolder + "images/edit.png\"/></a>", "<a href=\"#\" class=\"alteritemlanguages\" data-type=\"emailaccount\" data-id=\"" + acctid + "\"><img alt=\"lang\" src=\"" + filesargentfolder + "images/translate.png\" /></a>" };
                
                // Sets firstrun in htblsetup after every added account.
                DB.ExecuteNonQuery(@"UPDATE htblsetup SET firstrun = 1");

                // UpdateHdSetup is called after the htblsetup update, and UpdateController is
                // signalled after that, so both run with the new account already saved.
                General.UpdateHdSetup();
                UpdateController.Update(UpdateItem.HelpDeskMailConfig);
                // The row is added only after all writes succeeded, so on failure AddedRows stays
                // empty.
                returnObject.AddedRows.Add(newemailaccount);
                // Clearing the cached filter regex forces it to be rebuilt from the current
                // addresses.
                context.Application["filtermailregex"] = null;
            }
            catch (Exception ex)
            {
                // The check compares exact types, so a subclass of CustomException would still go
                // to the log file. A plain CustomException carries an expected user message and
                // skips it.
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            // The JSON goes out on both paths, and the client tells them apart by Error and Emsg.
            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Deletes one account, unless it is the default and other accounts remain. It then logs
        /// the deletion, promotes a new default if none is left and drops the cached filter regex.
        /// The response has no rows, so only Error and Emsg carry information.
        /// </summary>
        private static void DeleteAccount()
        {
            JsReturnObject returnObject = new JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                int accountid = int.Parse(context.Request["accountid"]);
                DataTable row = DB.ExecuteDataset(@"SELECT displayname, [default] FROM htblemailaccounts where accountid=@p1", DB.NewDBParameter("@p1", accountid));
                // Rows[0] assumes the id exists. An unknown id throws IndexOutOfRangeException,
                // which is logged and returned as the message.
                string displayname = row.Rows[0]["displayname"].ToString();

                // The default account can only be deleted when it is the last account.
                if (Utils.FixDbNull<bool>(row.Rows[0]["default"]) && DB.ExecuteDataset("SELECT accountid FROM htblemailaccounts").Rows.Count > 1)
                    throw new Exception("Cannot delete the default E-mail account");

                // Reaching this line means the account was not the default, or it was the last
                // account. The refusal above is a plain Exception, so it is written to the error
                // log as well as returned.
                DB.ExecuteNonQuery(@"DELETE FROM htblemailaccounts WHERE accountid=@p1", DB.NewDBParameter("@p1", accountid));
                LoggingController.InsertLogItem(ActionType.Delete, "Deleted E-mail account with display name: '" + displayname + "'.(E-mail account)", displayname, User.Current());

                // If deleting left no default account, the first remaining row is promoted, so a
                // default exists whenever any account does.
                if (DB.ExecuteDataset("SELECT accountid FROM htblemailaccounts WHERE [default] = 1").Rows.Count == 0)
                {
                    // TOP 1 has no ORDER BY, so the database picks which remaining account becomes
                    // the default.
                    DataTable firstAccount = DB.ExecuteDataset("SELECT TOP 1 accountid FROM htblemailaccounts");
                    if (firstAccount.Rows.Count > 0)
                        DB.ExecuteDataset("UPDATE htblemailaccounts SET [default] = 1 WHERE accountid = @p1", DB.NewDBParameter("@p1", firstAccount.Rows[0][0]));
                }

                UpdateController.Update(UpdateItem.HelpDeskMailConfig);
                // The set of addresses changed, so the cached filter regex is dropped.
                context.Application["filtermailregex"] = null;
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Validates and saves the edit form for one account. It repeats AddEmailAccount's checks
        /// with fields suffixed 2, 3 or 4, but compares only against other accounts and their
        /// aliases. It keeps any password whose field still holds the placeholder and replaces the
        /// alias list. The response row holds the display name and a flag telling the client
        /// whether both passwords were retyped.
        /// </summary>
        private static void EditAccount()
        {
            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;

            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                PasswordEncryption pwdEncrypt = ((CredentialEncryption)context.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                int? hash = ((CredentialEncryption)context.Application["CredentialEncryption"]).credentialEncryptionHash;

                // The account id is read from "id", while DeleteAccount and ChangeDefaultAccount
                // read "accountid".
                int accountid = int.Parse(context.Request["id"]);
                string SMTPserver = context.Request["SMTPserver2"];
                string mailserver = context.Request["mailserver2"];
                string address = context.Request["address2"].Trim();
                string displayname = context.Request["displayname2"].Trim();
                int ssl = int.Parse(context.Request["ssl3"]);
                int authentication = (context.Request["authentication3"] ?? "") == "on" ? 1 : 0;
                string username = context.Request["username3"] ?? "";
                String password = context.Request["password3"] ?? "";
                // Here both ports use int.Parse, so an empty port field throws and is logged. In
                // the add form, an empty port instead reaches the port checks as 0.
                int smtpport = int.Parse(context.Request["SMTPport2"]);
                int serverport = int.Parse(context.Request["serverport2"]);
                int protocol = int.Parse(context.Request["protocol3"]);
                int protocol2 = int.Parse(context.Request["protocol4"]);
                string inboxfolders = (context.Request["inboxfolders2"] ?? "").Trim();
                string archivefolder = (context.Request["archivefolder2"] ?? "").Trim();
                // The ignored folder arrives as ignoredfolder2 and is held as trashfolder, the
                // column it is saved in.
                string trashfolder = (context.Request["ignoredfolder2"] ?? "").Trim();
                int ssl2 = int.Parse(context.Request["ssl4"]);
                int authentication2 = (context.Request["authentication4"] ?? "") == "on" ? 1 : 0;
                string username2 = context.Request["username4"] ?? "";
                String password2 = context.Request["password4"] ?? "";
                // The form echoes "*****" for a stored password that was not retyped. If either
                // password is unchanged, "0" is sent back so the client does not treat the
                // passwords as updated.
                string updatepassword = password == "*****" || password2 == "*****" ? "0" : "1";
                int noincomingmail = (context.Request["noincomingmail"] ?? "") == "on" ? 1 : 0;
                int nooutgoingmail = (context.Request["nooutgoingmail"] ?? "") == "on" ? 1 : 0;

                // As in the add form, aliasteller is the highest alias index, and the loop below
                // includes it.
                int aliascount = int.Parse(context.Request["aliasteller"] ?? "0");

                var aliases = new List<string[]>();
                for (var i = 0; i <= aliascount; i++)
                {
                    var aliasemail = context.Request["aliasemail" + i];
                    var aliasname = context.Request["aliasemailname" + i];
                    if (string.IsNullOrEmpty(aliasemail)) continue;
                    if (address.ToLowerInvariant() != aliasemail.ToLowerInvariant().Trim() && aliases.All(x => x[1].ToLowerInvariant().Trim() != aliasemail.ToLowerInvariant().Trim()))
                    {
                        aliases.Add(new[] { string.IsNullOrEmpty(aliasname) ? displayname : aliasname.Trim(), aliasemail.Trim() });
                    }
                }

                // The account being edited is excluded, so keeping its own address or its own
                // aliases is not a conflict.
                var oldEmails = DB.ExecuteDataset("SELECT address FROM htblemailaccounts WHERE accountid <> @accountid", DB.NewDBParameter("@accountid", accountid))
                    .AsEnumerable().Select(y => y[0].ToString()).ToList();

                // Example: editing account 5 with account 7's address typed as an alias lists that
                // address and stops the save.
                var usedAliases = oldEmails.Where(x => aliases.Any(y => y[1].ToLowerInvariant() == x.ToLowerInvariant())).ToList();
                if (usedAliases.Count > 0)
                {
                    throw new Exceptions.CustomException("The following aliases are in use as an E-mail account address: <ul><li>" + String.Join("</li><li>", usedAliases) + "</li></ul>");
                }

                var assignedAddresses = DB.ExecuteDataset("SELECT email FROM htblemailaccountaliases WHERE accountid <> @accountid", DB.NewDBParameter("@accountid", accountid))
                    .AsEnumerable().Select(x => x[0].ToString().Trim()).ToList();

                var unavailableAliases = assignedAddresses.Where(x => aliases.Any(y => x.ToLowerInvariant() == y[1].ToLowerInvariant())).ToList();
                if (unavailableAliases.Count > 0)
                {
                    throw new Exceptions.CustomException("The following aliases are already in use: <ul><li>" + String.Join("</li><li>", unavailableAliases) + "</li></ul>");
                }

                // Keeping the account's own address passes, because its row was excluded from
                // oldEmails.
                if (oldEmails.Any(x => x.ToLowerInvariant() == address.ToLowerInvariant()))
                {
                    throw new Exceptions.CustomException("The new E-mail account's E-mail address is already in use by another E-mail account.");
                }

                if (assignedAddresses.Any(x => x.ToLowerInvariant() == address.ToLowerInvariant()))
                {
                    throw new Exceptions.CustomException("The new E-mail account's E-mail address is already in use as an alias.");
                }

                // getUserName supplies the user's name for the message below.
                DataTable getUserName = DB.ExecuteDataset("SELECT name FROM htblusers WHERE email = @email", new IDbDataParameter[] { DB.NewDBParameter("@email", address) });

                var currentusermails = DB.ExecuteDataset("SELECT email FROM htblusers WHERE email = @email",
                    new IDbDataParameter[] { DB.NewDBParameter("@email", address) });
                // This check excludes nothing, so it also applies when the address is unchanged.
                if (currentusermails.Rows.Count > 0)
                {
                    throw new Exceptions.CustomException(HttpUtility.HtmlEncode("Help desk e-mail address " + address + " is also assigned to helpdesk user " +
                        getUserName.Rows[0]["name"] + ", which can lead to issues. Please either choose a different help desk e-mail address "
                        + "or change the assigned e-mail address of user " + getUserName.Rows[0]["name"] + " under Configuration\\User Access & Roles."));
                }

                if (noincomingmail == 0)
                {
                    // As when adding, protocol 3 needs no incoming port.
                    if (mailserver == "" || (protocol != 3 && serverport == 0) || inboxfolders == "" || archivefolder == "" || trashfolder == "")
                    {
                        throw new Exceptions.CustomException("Not all <u>incoming</u> mail fields are filled in.");
                    }
                }

                if (nooutgoingmail == 0)
                {
                    if (SMTPserver == "" || (protocol2 != 2 && smtpport == 0))
                    {
                        throw new Exceptions.CustomException("Not all <u>outgoing</u> mail fields are filled in.");
                    }
                }

                if (mailserver == "" && SMTPserver == "" || (noincomingmail == 1 && nooutgoingmail == 1))
                {
                    throw new Exceptions.CustomException("Incoming <u>or</u> outgoing E-mail settings need to be filled in.");
                }

                var folders = inboxfolders.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim().ToLowerInvariant()).ToArray();

                if (folders.Distinct().Count() != folders.Count())
                {
                    throw new Exceptions.CustomException("Inbox folders should have different names.");
                }
                if (folders.Contains(archivefolder.ToLowerInvariant()))
                {
                    throw new Exceptions.CustomException("Archive folder and inbox folder(s) should have different names.");
                }
                if (folders.Contains(trashfolder.ToLowerInvariant()))
                {
                    throw new Exceptions.CustomException("Ignored folder and inbox folder(s) should have different names.");
                }
                // As when adding, the archive and ignored folders may both be empty.
                if (archivefolder != "" && archivefolder.ToLowerInvariant() == trashfolder.ToLowerInvariant())
                {
                    throw new Exceptions.CustomException("Archive folder and ignored folder should have different names.");
                }

                // A password column is only written when its field is not the "*****" placeholder,
                // so an untouched password keeps its stored encrypted value. The key hash is
                // updated only together with the incoming password.
                DB.ExecuteNonQuery(@"UPDATE htblemailaccounts SET lasttried = NULL, SMTPserver=@p1, incomingmailserver=@p2, address=@p3, displayname=@p4, sslincoming=@p5, authenticationincoming=@p6, 
                                    usernameincoming=@p7, " + (password == "*****" ? "" : "passwordincoming=@p8, PasswordKeyHash = @hash,") + @"SMTPport=@p9, serverport=@p10, 
                                    protocol=@p13, inboxfolders=@p14, archivefolder=@p15, lastchanged = getdate(), trashfolder=@p16, ssloutgoing=@p18, authenticationoutgoing=@p19, 
                                    usernameoutgoing=@p20 " + (password2 == "*****" ? "" : ",passwordoutgoing=@p21") + @", noincoming=@p22, nooutgoing=@p23, protocoloutgoing=@protocolOutgoing WHERE accountid=@p11", DB.NewDBParameter("@p1", SMTPserver),
                    DB.NewDBParameter("@p2", mailserver), DB.NewDBParameter("@p3", address), DB.NewDBParameter("@p4", displayname), DB.NewDBParameter("@p5", ssl),
                    DB.NewDBParameter("@p6", authentication), DB.NewDBParameter("@p7", username), DB.NewDBParameter("@p8", password == "" ? "" : pwdEncrypt.EncodePassword(password)), DB.NewDBParameter("@p9", smtpport),
                    DB.NewDBParameter("@p10", serverport), DB.NewDBParameter("@p11", accountid), DB.NewDBParameter("@p13", protocol), DB.NewDBParameter("@p14", inboxfolders),
                    DB.NewDBParameter("@p15", archivefolder), DB.NewDBParameter("@p16", trashfolder), DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash),
                    DB.NewDBParameter("@p18", ssl2), DB.NewDBParameter("@p19", authentication2), DB.NewDBParameter("@p20", username2), DB.NewDBParameter("@p21", password2 == "" ? "" : pwdEncrypt.EncodePassword(password2)),
                    DB.NewDBParameter("@p22", noincomingmail), DB.NewDBParameter("@p23", nooutgoingmail), DB.NewDBParameter("@protocolOutgoing", protocol2));

                // Aliases are replaced wholesale: all existing rows for the account are deleted,
                // then the submitted list is inserted.
                DB.ExecuteNonQuery("DELETE FROM htblemailaccountaliases WHERE accountid = @accountid", DB.NewDBParameter("@accountid", accountid));
                // While the alias list was read, duplicates and the account's own address were
                // already removed from it.
                foreach (var alias in aliases)
                {
                    DB.ExecuteNonQuery("INSERT htblemailaccountaliases (accountid, displayname, email) VALUES (@accountid, @displayname, @email)",
                        DB.NewDBParameter("@accountid", accountid), DB.NewDBParameter("@displayname", alias[0]), DB.NewDBParameter("@email", alias[1]));
                }

                UpdateController.Update(UpdateItem.HelpDeskMailConfig);

                // The response row is [display name, "0" or "1"], where the second value is
                // updatepassword.
                string[] values = new string[] { displayname, updatepassword };

                returnObject.AddedRows.Add(values);
                // The log names the account with the raw displayname2 field, while the database
                // got the trimmed value.
                LoggingController.InsertLogItem(ActionType.Update, "Altered an 'E-mail accounts' table row: '" + context.Request["displayname2"] + "'. (E-mail account)", User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());

            // The cache is cleared after the response is written, whether or not the save
            // succeeded.
            context.Application["filtermailregex"] = null;
        }

        /// <summary>
        /// Renames an account from its cell in the accounts table. value is stored as sent, with no
        /// trimming or uniqueness check. originalvalue is used for the log and for reverting the
        /// cell on failure.
        /// </summary>
        private static void ChangeAccountName()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                int id = int.Parse(context.Request["accountid"]);
                string newname = context.Request["value"];
                // Only displayname changes. The address and aliases stay as they are.
                DB.ExecuteNonQuery("UPDATE htblemailaccounts SET displayname=@p1 WHERE accountid=@p2", DB.NewDBParameter("@p1", newname), DB.NewDBParameter("@p2", id));
                UpdateController.Update(UpdateItem.HelpDeskMailConfig);

                // The new name is echoed on success, and the catch echoes originalvalue instead.
                returnObject.AddedRows.Add(new string[] { context.Request["value"] });
                // The log gets originalvalue as the old value and the new name as the new one.
                LoggingController.InsertLogItem(ActionType.Update, "Altered 'e-mail accounts' table row: '" + context.Request["originalvalue"] + "'. (E-mail account)", context.Request["originalvalue"], newname, User.Current());
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
                returnObject.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }

            page.Response.Write(returnObject.GetJson());       
        }

        /// <summary>
        /// Saves one field of the e-mail settings. field names the column and value holds the new
        /// content. Type "2" marks a checkbox, and type "1" marks a field that is logged by name (a
        /// radio button or text box). The footer, emailtickets, servername and disableemails each
        /// have their own path. Every other field is written to htblemailsetup with an UPDATE that
        /// has no WHERE clause.
        /// </summary>
        private static void EditSetting()
        {
            string field = "";
            object value;
            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;

            // These hold the old and new values for the log. Each is filled only on the branch
            // that logs it.
            string stringold = "";
            string stringnew = "";
            bool boolold = false;
            bool boolnew = false;
            object intold = null;

            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                // field is read inside the try, so a missing field fails the regex check below and
                // returns "Invalid field.".
                field = context.Request["field"];
                // The field name is concatenated into SQL, so only letters, digits and underscores
                // are accepted.
                if (!Regex.IsMatch(field ?? "", "^[A-Za-z0-9_]+$"))
                {
                    throw new Exceptions.CustomException("Invalid field.");
                }
                value = context.Request["value"];
                // The footer arrives URL-encoded HTML. Embedded images are extracted and stored as
                // attachments, their references are replaced, and the result is sanitized before
                // saving.
                if (field == "footer")
                {
                    // value is still the raw request string here, so ToString just returns it.
                    value = HttpUtility.UrlDecode(value.ToString());
                    // The client receives the sanitized original, while the database receives the
                    // version with attachment references.
                    returnObject.AddedRows.Add(new[] { Vereyon.Web.HtmlSanitizer.SanitizeHtml(value.ToString()) });

                    string text = value.ToString();
                    // ParseNonNoteImages takes the text by ref, leaves the changed text in it and
                    // returns the extracted images as name-to-bytes pairs. The footer passes -2 as
                    // the id here and 0 when saving below.
                    Dictionary<string, byte[]> images = WS.GlobalActions.ParseNonNoteImages(ref text, TextType.GlobalFooter, -2);

                    value = text;
                    // SaveTextAttachments returns string pairs, and each Key in the footer text is
                    // replaced by its Value.
                    foreach (var kvp in WS.GlobalActions.SaveTextAttachments(TextType.GlobalFooter,
                        new Dictionary<TextAttachments, object>
                        {
                            { TextAttachments.Dragged, images }
                        }, 0))
                    {
                        value = ((string)value).Replace(kvp.Key, kvp.Value);
                    }

                    // Sanitising comes after the replacements, so the inserted references also
                    // pass through the sanitiser.
                    value = Vereyon.Web.HtmlSanitizer.SanitizeHtml((string)value);
                }
                else
                {
                    // Any field other than the footer arrives as JSON. For example, field
                    // "timeout" with value {"timeout":"30"} gives 30 after the integer parse
                    // below.
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    // Other fields arrive as a JSON object keyed by field name.
                    Dictionary<string, string> localization = js.Deserialize<Dictionary<string, string>>(context.Request["value"]);
                    // If the JSON has no entry named after field, this throws
                    // KeyNotFoundException, which is logged and returned.
                    value = localization[field];

                    // For type "2" (checkbox), "on" means true. The logged old value is always
                    // read from cannotaddclient, whichever checkbox field is being changed.
                    if (context.Request["type"] == "2" && field != "disableemails")
                    {
                        // "on" becomes true, and anything else, including an empty string, becomes
                        // false.
                        value = value.ToString() == "on";
                        boolold = (bool)DB.ExecuteScalar("Select cannotaddclient from htblemailsetup");

                        boolnew = (bool)value;
                    }
                    // valueAsInt stays 0 when the text is not numeric, and the radio label lookups
                    // below use it as it is.
                    int valueAsInt;

                    // Numeric text is stored as an integer, so "30" is saved as 30, not "30".
                    if (int.TryParse(localization[field], out valueAsInt))
                    {
                        // The parse reads the original string, not value, so a checkbox value that
                        // was already turned into a bool is replaced only if that string was
                        // numeric.
                        value = valueAsInt;
                    }

                    // The raw JSON string is echoed back, not the converted value.
                    returnObject.AddedRows.Add(new[] { context.Request["value"] });
                    // servername is left out because its value is a server name rather than an
                    // htblemailsetup column.
                    if (context.Request["type"] == "1" && field != "servername")
                    {
                        // field passed the regex above, so only a plain identifier reaches this
                        // concatenated query. intold keeps the stored old value in whatever type
                        // the column has, and the timeout and prefix log entries use it.
                        intold = DB.ExecuteScalar("Select " + field + " from htblemailsetup");
                        switch (field)
                        {
                            case "rejectunknownid":
                                // The old value is read again and turned into a radio index, then
                                // both the old and the new index are mapped to labels. For
                                // rejectunknownid, a change from 0 to 1 logs "Make new ticket" to
                                // "Reject e-mail".
                                stringold = GetRadioButtonText(Convert.ToInt32(DB.ExecuteScalar("Select " + field + " from htblemailsetup")));
                                stringnew = GetRadioButtonText(valueAsInt);
                                break;

                            case "addnewclient":
                                stringold = GetRadioButtonTextAddNewClient(Convert.ToInt32(DB.ExecuteScalar("Select " + field + " from htblemailsetup")));
                                stringnew = GetRadioButtonTextAddNewClient(valueAsInt);
                                break;

                            case "footertype":
                                stringold = GetRadioButtonTextFooterType(Convert.ToInt32(DB.ExecuteScalar("Select " + field + " from htblemailsetup")));
                                stringnew = GetRadioButtonTextFooterType(valueAsInt);
                                break;
                        }
                    }
                }
                // This runs after conversion, so a numeric footer type is an int here. ToString of
                // 1 gives "1", so footer types 2 and 3 set the flag to true.
                if (field == "footertype")
                {
                    // A footer type other than 1 enables personal signatures, and this flag is
                    // cached application-wide.
                    context.Application["personalfooter"] = (value.ToString() != "1");
                }
                if (field == "accepteddomains")
                {
                    // Spaces around commas are removed, so "a.com , b.com" becomes "a.com,b.com".
                    value = value.ToString().Replace(", ", ",").Replace(" ,", ",");
                }

                // Most fields live in htblemailsetup, but emailtickets and disablenoteemails live
                // in htblsetup. servername marks exactly one server as the mail server.
                if (field == "emailtickets")
                {
                    // field is "emailtickets" on this branch, so the concatenation names that one
                    // htblsetup column. No log entry is written for it.
                    DB.ExecuteNonQuery("UPDATE htblsetup SET " + field + "=@p1", DB.NewDBParameter("@p1", value));
                }
                else if (field == "servername")
                {
                    // All servers are cleared first so only the chosen one has mailserver = 1.
                    DB.ExecuteNonQuery("UPDATE tsysASServers SET mailserver = 0");
                    // If no server has that name, the previous statement has already cleared every
                    // flag, and none is set.
                    DB.ExecuteNonQuery("UPDATE tsysASServers SET mailserver = 1 WHERE Servername = @Servername", DB.NewDBParameter("@Servername", value));
                }
                else if (field == "disableemails")
                {
                    // disableemails skipped the checkbox conversion in the general branch, so its
                    // JSON is read again here and turned into a bool.
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    Dictionary<string, string> localization = js.Deserialize<Dictionary<string, string>>(context.Request["value"]);
                    value = localization[field];
                    value = value.ToString() == "on";

                    // Read before the update so the log records both the old and the new value.
                    bool oldValue = (bool) DB.ExecuteScalar("SELECT disablenoteemails FROM htblsetup");
                    bool newValue = (bool) value;

                    DB.ExecuteNonQuery("UPDATE htblsetup SET disablenoteemails = @p1", DB.NewDBParameter("@p1", newValue));

                    LoggingController.InsertLogItem(ActionType.Update, "Altered 'Don't send e-mails' checkbox. (E-mail settings)", oldValue, newValue, User.Current(), "checkbox");
                }
                else
                {
                    // The e-mail prefix is trimmed before saving, because it feeds the cached
                    // filter regex that is cleared below.
                    DB.ExecuteNonQuery("UPDATE htblemailsetup SET " + field + "=@p1", DB.NewDBParameter("@p1", (field == "emailprefix") ? value.ToString().Trim() : value));

                    // Type "1" log entries name the control on the page. A type "1" field not
                    // listed here is saved without a log entry.
                    if (context.Request["type"] == "1")
                    {
                        switch (field)
                        {
                            case "rejectunknownid":
                                LoggingController.InsertLogItem(ActionType.Update, "Altered 'When the ID in the subject is not recognized' radiobutton. (Incoming mail)", stringold, stringnew, User.Current(), "radiobutton");
                                break;

                            case "addnewclient":
                                LoggingController.InsertLogItem(ActionType.Update, "Altered 'Allow user when E-mail address not found' radiobutton. (Incoming mail)", stringold, stringnew, User.Current(), "radiobutton");
                                break;

                            case "footertype":
                                LoggingController.InsertLogItem(ActionType.Update, "Altered 'Signature to show' radiobutton. (Outgoing mail)", stringold, stringnew, User.Current(), "radiobutton");
                                break;

                            case "timeout":
                                // The cast to int expects the stored timeout to be an integer.
                                LoggingController.InsertLogItem(ActionType.Update, "Altered 'Connection timeout: x seconds' textbox. (E-mail settings)", ((int)intold), value, User.Current());
                                break;

                            case "emailprefix":
                                // For this field, intold holds the stored prefix text, which is
                                // logged beside the trimmed new value.
                                LoggingController.InsertLogItem(ActionType.Update, "Altered 'E-mail prefix' textbox. (E-mail settings)", intold, value.ToString().Trim(), User.Current());
                                break;

                            case "accepteddomains":
                                LoggingController.InsertLogItem(ActionType.Update, "Altered 'For these domains' textbox. (Incoming mail)", User.Current());
                                break;

                            case "cannotaddclienttext":
                                LoggingController.InsertLogItem(ActionType.Update, "Altered 'Send reply e-mail' textbox. (Incoming mail)", User.Current());
                                break;

                            // The footer save is logged here only when the request also sends type
                            // "1".
                            case "footer":
                                LoggingController.InsertLogItem(ActionType.Update, "Altered 'Global e-mail signature'. (Outgoing mail)", User.Current());
                                break;
                        }
                    }
                    else if (context.Request["type"] == "2" && field == ("cannotaddclient"))
                    {
                        // On the type "2" path, only the cannotaddclient checkbox is logged, using
                        // the old value read from that column earlier.
                        LoggingController.InsertLogItem(ActionType.Update, "Altered 'Send reply e-mail' checkbox. (Incoming mail)", boolold, boolnew, User.Current(), "checkbox");
                    }
                }

                // UpdateHdSetup runs after every successful save, whichever table was written.
                General.UpdateHdSetup();
                if (field == "emailprefix")
                {
                    context.Application["filtermailregex"] = null;
                }

                // Settings signal HelpDeskConfig, not the HelpDeskMailConfig item that the account
                // handlers use.
                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Maps the stored rejectunknownid value to its log label. Unknown values give an empty
        /// string.
        /// </summary>
        private static string GetRadioButtonText(int intValue)
        {
            // Values other than 0 and 1 keep the empty string, so one side of the log entry is
            // then empty.
            string strValue = "";
            switch (intValue)
            {
                case (0):
                    strValue = "Make new ticket";
                    break;

                case (1):
                    strValue = "Reject e-mail";
                    break;
            }
            return strValue;
        }

        /// <summary>
        /// Maps the addnewclient value to its log label: 1 yes, 2 no, 3 domain list.
        /// </summary>
        private static string GetRadioButtonTextAddNewClient(int intValue)
        {
            // Any value outside 1 to 3 keeps the empty string.
            string strValue = "";
            switch (intValue)
            {
                case (1):
                    strValue = "Yes";
                    break;

                case (2):
                    strValue = "No";
                    break;

                case (3):
                    strValue = "For these domains.";
                    break;
            }
            return strValue;
        }

        /// <summary>
        /// Maps the footertype value to its log label.
        /// </summary>
        private static string GetRadioButtonTextFooterType(int intValue)
        {
            // Any value outside 1 to 3 keeps the empty string. EditSetting uses this for both the
            // old and the new label.
            string strValue = "";
            switch (intValue)
            {
                case (1):
                    strValue = "Global signature only";
                    break;

                case (2):
                    strValue = "Personal signature";
                    break;

                case (3):
                    strValue = "Personal signature for personal tickets only";
                    break;
            }
            return strValue;
        }

        /// <summary>
        /// Maps a filter type to its log label: 1 subject, 2 attachment, 3 content, 4 sender.
        /// </summary>
        private static string GetTypeText(int type)
        {
            // An unknown type keeps the empty string, so AddFilter's log then reads of type: ''.
            string value = "";

            switch (type)
            {
                case (1):
                    value = "Ignored subject filter";
                    break;

                case (2):
                    value = "Ignored attachment filter";
                    break;

                case (3):
                    value = "Ignored content filter";
                    break;

                case (4):
                    value = "Ignored these senders filter";
                    break;
            }
            return value;
        }

        /// <summary>
        /// Inserts a filter row that holds only its type, answers with the new filterid as the
        /// single value of one row, logs the type label and signals the filter configuration item.
        /// </summary>
        private static void AddFilter()
        {
            JsReturnObject returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {
                // type must parse as an integer. No range check is made, so values outside 1 to 4
                // are stored with an empty log label.
                int type = int.Parse(context.Request["type"]);

                int id;
                // A new filter starts with only a type. Its text is filled in later through
                // EditFilter.
                DB.ExecuteInsert(@"INSERT htblemailfilters (type) VALUES (@p1)", out id, DB.NewDBParameter("@p1", type));
                returnObject.AddedRows.Add(new string[] { id.ToString() });

                string typetext = GetTypeText(type);
                LoggingController.InsertLogItem(ActionType.Insert, "Added Filter of type: '" + typetext + "'. (Incoming mail)", User.Current());
                // AddFilter, DeleteFilter and EditFilter each signal HelpDeskMailFilterConfig
                // after their change.
                UpdateController.Update(UpdateItem.HelpDeskMailFilterConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Reads the filter text for the log, deletes the row by id and answers with one row
        /// holding "ok".
        /// </summary>
        private static void DeleteFilter()
        {
            string oldfilter = "";
            JsReturnObject returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // id is parsed before anything else and must be numeric.
            int id = int.Parse(context.Request["id"]);

            // A filter with no text yet is logged with an empty name.
            object getvalue = DB.ExecuteScalar(@"Select filter from htblemailfilters where filterid=@filterid", DB.NewDBParameter("@filterid", id));
            if (getvalue != DBNull.Value)
            {
                oldfilter = (string)getvalue;
            }

            DB.ExecuteNonQuery(@"DELETE FROM htblemailfilters WHERE filterid=@p1", DB.NewDBParameter("@p1", id));
            returnObject.AddedRows.Add(new string[] { "ok" });

            LoggingController.InsertLogItem(ActionType.Delete, "Deleted Filter '" + oldfilter + "'. (Incoming mail)", oldfilter, User.Current());
            UpdateController.Update(UpdateItem.HelpDeskMailFilterConfig);

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Saves new text for one filter and logs the old and the new text. The filter id comes
        /// from "id" and must be numeric.
        /// </summary>
        private static void EditFilter()
        {
            JsReturnObject returnObject = new JsReturnObject();
            HttpContext context = HttpContext.Current;
            Page page = (Page)HttpContext.Current.Handler;

            string filter = "";
            string oldfilter = "";
            int id = 0;

            try
            {
                id = int.Parse(context.Request["id"]);

                JavaScriptSerializer js = new JavaScriptSerializer();
                // The filter text arrives as JSON with a "filter" key. The raw JSON is echoed back
                // to the client.
                Dictionary<string, string> localization = js.Deserialize<Dictionary<string, string>>(context.Request["filter"]);
                filter = localization["filter"];

                // The old text is read before the update so that both texts reach the log.
                object getvalue = DB.ExecuteScalar(@"Select filter from htblemailfilters where filterid=@filterid", DB.NewDBParameter("@filterid", id));
                if (getvalue != DBNull.Value)
                {
                    oldfilter = (string)getvalue;
                }

                // The filter text is stored as given, without trimming.
                DB.ExecuteNonQuery(@"UPDATE htblemailfilters SET filter=@p1 WHERE filterid=@p2", DB.NewDBParameter("@p1", filter), DB.NewDBParameter("@p2", id));
                returnObject.AddedRows.Add(new string[] { context.Request["filter"] });

                LoggingController.InsertLogItem(ActionType.Update, "Altered 'Filters' : " + oldfilter + ". (Incoming mail)", oldfilter, filter, User.Current());
                UpdateController.Update(UpdateItem.HelpDeskMailFilterConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Renames a template from its table cell, logs the old and new names, refreshes the cached
        /// template and signals the template configuration item. On failure the response carries
        /// originalvalue so the cell can revert.
        /// </summary>
        private static void EditTemplate()
        {
            JsReturnObject returnObject = new JsReturnObject();

            HttpContext context = HttpContext.Current;
            // templateid and value are read before the try block, and templateid must be numeric.
            int id = int.Parse(context.Request["templateid"]);
            string newtemplatename = context.Request["value"];
            string oldname;

            Page page = (Page)HttpContext.Current.Handler;

            try
            {                
                // Get old value from db
                object getvalue = DB.ExecuteScalar(@"Select name from htblemailtemplates where templateid=@p2", DB.NewDBParameter("@p2", id));
                // FixDbNull handles a NULL stored name for the log.
                oldname = Utils.FixDbNull<string>(getvalue);

                // Template names are limited to 100 characters.
                if (newtemplatename.Length > 100)
                {
                    // Tr.Do translates the message and encodes it for JavaScript, because the
                    // client shows it.
                    throw new Exceptions.CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Javascript));
                }
                
                DB.ExecuteNonQuery(@"UPDATE htblemailtemplates SET name=@p1 WHERE templateid=@p2", DB.NewDBParameter("@p1", newtemplatename), DB.NewDBParameter("@p2", id));
                returnObject.AddedRows.Add(new string[] { context.Request["value"] });

                LoggingController.InsertLogItem(ActionType.Update, "Altered 'Outgoing e-mail' template: '" + oldname + "'. (Outgoing e-mail templates)", oldname, newtemplatename, User.Current());
                // The cache refresh comes after the database update, so the cached template
                // carries the new name.
                EmailTemplateController.UpdateEmailTemplate(id);
                UpdateController.Update(UpdateItem.OutgoingEmailTemplates);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Emsg = ex.Message;
                returnObject.AddedRows.Add(new string[] { context.Request["originalvalue"] });
                returnObject.Error = true;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Saves the full template edit form: name, text, reply type, note history and enabled
        /// flags, and the ticket types, states and priorities it applies to. It checks that the
        /// listed items still exist, writes the row and its links, moves inline images into
        /// attachments, saves the text a second time, refreshes the cache and answers with the
        /// table cells. Nothing is written when the name is empty or the checksum fails.
        /// </summary>
        private static void ChangeTemplateText()
        {
            int id = int.Parse(HttpContext.Current.Request["id"]);
            HttpContext context = HttpContext.Current;
            string name = context.Request["name"];
            // Each list arrives comma separated. An empty field splits into a single empty string,
            // which the link inserts below test for.
            string[] shownstates = context.Request["shownstates"].Split(',');
            string[] showntypes = context.Request["showntypes"].Split(',');
            string[] shownpriorities = context.Request["shownpriorities"].Split(',');

            string templatetext = context.Request["templatetext"];
            // The checkboxes give 1 only for "on". autoreplyoptions must be numeric and is later
            // cast to ReplyType.
            int addnotehistory = context.Request["addnotehistory"] == "on" ? 1 : 0;
            int autoreplyoptions = int.Parse(context.Request["autoreplyoptions"]);
            int enabled = context.Request["enabled"] == "on" ? 1 : 0;

            Page page = (Page)HttpContext.Current.Handler;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                if (name.Length > 100)
                {
                    throw new Exceptions.CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Javascript));
                }

                
                // check if states and types still exist
                foreach (string tickettype in showntypes)
                {
                    // One query runs per id, and the first id without a row stops the save before
                    // anything is written. This check and the next two throw a plain Exception, so
                    // their messages are also logged.
                    DataTable states = DB.ExecuteDataset(@"SELECT tickettypeid FROM htbltickettypes WHERE tickettypeid = @p1", DB.NewDBParameter("@p1", tickettype));
                    if (states.Rows.Count == 0)
                        throw new Exception("One or more tickete types have been removed.");
                }

                foreach (string state in shownstates)
                {
                    DataTable states = DB.ExecuteDataset(@"SELECT ticketstateid FROM htblticketstates WHERE ticketstateid = @p1", DB.NewDBParameter("@p1", state));
                    if (states.Rows.Count == 0)
                        throw new Exception("One or more tickete states have been removed.");
                }

                foreach (string priority in shownpriorities)
                {
                    DataTable states = DB.ExecuteDataset(@"SELECT priority FROM htblpriorities WHERE priority = @p1", DB.NewDBParameter("@p1", priority));
                    if (states.Rows.Count == 0)
                        throw new Exception("One or more tickete priorities have been removed.");
                }
                
                // Changes are saved only when the checksum matches the submitted name. Otherwise
                // nothing is written and an empty success response is returned.
                if (name != "" && General.ValidChecksum(context.Request["chksm"], name))
                {
                    // Get old value from db
                    object getvalue = DB.ExecuteScalar(@"Select name from htblemailtemplates where templateid=@p2", DB.NewDBParameter("@p2", id));
                    // The old name is read before the update so the log can name the template as
                    // it was.
                    string oldname = (string)getvalue;

                    // The text is written here as submitted, and again below once the inline
                    // images have been replaced.
                    DB.ExecuteNonQuery(@"UPDATE htblemailtemplates SET text=@p1, name=@p3, replytype=@p6, addnotehistory=@p7, enabled = @p8 WHERE templateid=@p5",
                        DB.NewDBParameter("@p1", templatetext), DB.NewDBParameter("@p3", name), DB.NewDBParameter("@p5", id), DB.NewDBParameter("@p6", autoreplyoptions), DB.NewDBParameter("@p7", addnotehistory), DB.NewDBParameter("@p8", enabled));

                    LoggingController.InsertLogItem(ActionType.Update, "Altered 'Outgoing e-mail' template: '" + oldname + "'. (Outgoing e-mail templates)", User.Current());
                    
                    // Type, state and priority links are replaced wholesale. A list that arrives
                    // as one empty string, from splitting "", means none are stored.
                    DB.ExecuteNonQuery(@"DELETE FROM htblemailtemplatestickettypes WHERE templateid=@p1", DB.NewDBParameter("@p1", id));

                    // showntypes[0] is "" only when the field was empty, because splitting ""
                    // gives one empty entry.
                    if (showntypes[0] != "")
                    {
                        foreach (string tickettypeid in showntypes)
                        {
                            DB.ExecuteNonQuery(@"INSERT htblemailtemplatestickettypes (templateid,tickettypeid) VALUES (@p1,@p2)",
                                DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", tickettypeid));
                        }
                    }

                    // Deleting and then inserting keeps the state links equal to the submitted
                    // list.
                    DB.ExecuteNonQuery(@"DELETE FROM htblemailtemplatesticketstates WHERE templateid=@p1", DB.NewDBParameter("@p1", id));
                    
                    if (shownstates[0] != "")
                    {
                        foreach (string ticketstateid in shownstates)
                        {
                            DB.ExecuteNonQuery(@"INSERT htblemailtemplatesticketstates (templateid,ticketstateid) VALUES (@p1,@p2)",
                                DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", ticketstateid));
                        }
                    }

                    // Priorities follow the same replace pattern as types and states.
                    DB.ExecuteNonQuery(@"DELETE FROM htblemailtemplatespriorities WHERE templateid=@p1", DB.NewDBParameter("@p1", id));

                    if (shownpriorities[0] != "")
                    {
                        foreach (string priority in shownpriorities)
                        {
                            DB.ExecuteNonQuery(@"INSERT htblemailtemplatespriorities (templateid,priority) VALUES (@p1,@p2)",
                                DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", priority));
                        }
                    }

                    // Inline images are moved out of the text into template attachments. Their
                    // placeholders are replaced, then the text is saved a second time.
                    string text = templatetext;
                    // The template's own id is passed here, while AddTemplate passes -2 at this
                    // step.
                    Dictionary<string, byte[]> attachments = WS.GlobalActions.ParseNonNoteImages(ref text, TextType.EmailTemplate, id);

                    templatetext = text;
                    foreach (var kvp in WS.GlobalActions.SaveTextAttachments(TextType.EmailTemplate,
                        new Dictionary<TextAttachments, object> {
                            {TextAttachments.Dragged, attachments}
                            }, id))
                    {
                        // Each returned Key is replaced by its Value throughout the text.
                        templatetext = templatetext.Replace(kvp.Key, kvp.Value);
                    }
                    
                    
                    // This second write stores the text with the replaced image references.
                    DB.ExecuteNonQuery(@"UPDATE htblemailtemplates SET text = @text WHERE templateid = @templateid", DB.NewDBParameter("@text", templatetext), DB.NewDBParameter("@templateid", id));
                    // The cached template is refreshed before its printable state, type and
                    // priority lists are read for the response.
                    var template = EmailTemplateController.UpdateEmailTemplate(id);

                    // The row mirrors the table columns: name, reply type description, states,
                    // types and priorities, then the two flags as "1" or "0".
                    returnObject.AddedRows.Add(new string[] { 
                            name, 
                            ((ReplyType)autoreplyoptions).GetDescription(),
                            template.PrintTicketStates(),
                            template.PrintTicketTypes(),
                            template.PrintPriorities(),
                            addnotehistory == 1 ? "1" : "0",
                            enabled == 1 ? "1" : "0"
                        });

                    UpdateController.Update(UpdateItem.OutgoingEmailTemplates);
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Emsg = ex.Message;
                returnObject.Error = true;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Creates an outgoing template from the same form fields as ChangeTemplateText, without a
        /// checksum. An empty name saves nothing and returns a success response with no rows. The
        /// id is chosen here rather than by the database, and the response row carries ready-made
        /// checkbox and link HTML.
        /// </summary>
        private static void AddTemplate()
        {
            int id;
            HttpContext context = HttpContext.Current;
            string name = context.Request["name"];
            // The lists are split before the try block, so all three fields must be in the
            // request.
            string[] shownstates = context.Request["shownstates"].Split(',');
            string[] showntypes = context.Request["showntypes"].Split(',');
            string[] shownpriorities = context.Request["shownpriorities"].Split(',');
            string templatetext = context.Request["templatetext"];
            int addnotehistory = context.Request["addnotehistory"] == "on" ? 1 : 0;
            int autoreplyoptions = int.Parse(context.Request["autoreplyoptions"]);
            int enabled = context.Request["enabled"] == "on" ? 1 : 0;
            Page page = (Page)HttpContext.Current.Handler;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                if (name.Length > 100)
                {
                    throw new Exceptions.CustomException(Tr.Do("Please enter a shorter title. (Maximum 100 characters)", Tr.TranslationEncoding.Javascript));
                }

                foreach (string tickettype in showntypes)
                {
                    DataTable states = DB.ExecuteDataset(@"SELECT tickettypeid FROM htbltickettypes WHERE tickettypeid = @p1", DB.NewDBParameter("@p1", tickettype));
                    if (states.Rows.Count == 0)
                        throw new Exception("One or more tickete types have been removed.");
                }

                foreach (string state in shownstates)
                {
                    DataTable states = DB.ExecuteDataset(@"SELECT ticketstateid FROM htblticketstates WHERE ticketstateid = @p1", DB.NewDBParameter("@p1", state));
                    if (states.Rows.Count == 0)
                        throw new Exception("One or more ticket states have been removed.");
                }

                foreach (string priority in shownpriorities)
                {
                    DataTable states = DB.ExecuteDataset(@"SELECT priority FROM htblpriorities WHERE priority = @p1", DB.NewDBParameter("@p1", priority));
                    if (states.Rows.Count == 0)
                        throw new Exception("One or more ticket priorities have been removed.");
                }
                
                // With an empty name, the existence checks above still run, but nothing is
                // written.
                if (name != "")
                {
                    id = 0;
                    // The id is the current maximum plus one, because the insert supplies
                    // templateid itself. On an empty table MAX is NULL, the parse fails, and the
                    // first id becomes 1.
                    int.TryParse(DB.ExecuteDataset(@"SELECT MAX(templateid) FROM htblemailtemplates").Rows[0][0].ToString(), out id);
                    // Example: with templates 1, 2 and 7 stored, MAX is 7 and the new id is 8.
                    id++;                    

                    // outgoing is written as the literal 1. UnfilledStates looks only at templates
                    // with outgoing = 1.
                    DB.ExecuteNonQuery(@"INSERT htblemailtemplates (name,text,outgoing,templateid,replytype,addnotehistory,enabled) VALUES(@p1,@p2,1,@p5,@p6,@p7,@p8)",
                        DB.NewDBParameter("@p1", name), DB.NewDBParameter("@p2", templatetext), DB.NewDBParameter("@p5", id), DB.NewDBParameter("@p6", autoreplyoptions), DB.NewDBParameter("@p7", addnotehistory), DB.NewDBParameter("@p8", enabled));

                    // States, types and priorities get the same emptiness test as in
                    // ChangeTemplateText.
                    if (shownstates[0] != "")
                    {
                        foreach (string ticketstateid in shownstates)
                        {
                            DB.ExecuteNonQuery(@"INSERT htblemailtemplatesticketstates (templateid,ticketstateid) VALUES (@p1,@p2)",
                                DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", ticketstateid));
                        }
                    }

                    if (showntypes[0] != "")
                    {
                        foreach (string tickettypeid in showntypes)
                        {
                            DB.ExecuteNonQuery(@"INSERT htblemailtemplatestickettypes (templateid,tickettypeid) VALUES (@p1,@p2)", DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", tickettypeid));
                        }
                    }

                    if (shownpriorities[0] != "")
                    {
                        foreach (string priority in shownpriorities)
                        {
                            DB.ExecuteNonQuery(@"INSERT htblemailtemplatespriorities (templateid,priority) VALUES (@p1,@p2)", DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", priority));
                        }
                    }

                    string text = templatetext;
                    // Parsing is given -2 as the id, while saving below uses the new id.
                    Dictionary<string, byte[]> attachments = WS.GlobalActions.ParseNonNoteImages(ref text, TextType.EmailTemplate, -2);

                    // Clears any attachment rows left under this id before new ones are saved.
                    DB.ExecuteNonQuery("DELETE FROM htblemailtemplatesattachements WHERE templateid = @templateid", DB.NewDBParameter("@templateid", id));

                    templatetext = text;
                    foreach (var kvp in WS.GlobalActions.SaveTextAttachments(TextType.EmailTemplate,
                        new Dictionary<TextAttachments, object> {
                            {TextAttachments.Dragged, attachments}
                            }, id))
                    {
                        templatetext = templatetext.Replace(kvp.Key, kvp.Value);
                    }

                    // The text is written a second time with the replaced references, as in
                    // ChangeTemplateText.
                    DB.ExecuteNonQuery(@"UPDATE htblemailtemplates SET text = @text WHERE templateid = @templateid", DB.NewDBParameter("@text", templatetext), DB.NewDBParameter("@templateid", id));
                    // UpdateEmailTemplate loads the new template into the cache and returns it for
                    // the printed lists.
                    var template = EmailTemplateController.UpdateEmailTemplate(id);

                    // The edit link points at this handler's changetemplatetext action, and the
                    // translate link carries the new id.
                    returnObject.AddedRows.Add(new string[] { 
                            id.ToString(),
                            name, 
                            ((ReplyType)autoreplyoptions).GetDescription(),
                            template.PrintTicketStates(),
                            template.PrintTicketTypes(),
                            template.PrintPriorities(),
                            "<input type=\"checkbox\" title=\"addnotehistory\" " + (addnotehistory == 1 ? "checked=\"checked\"" : "") + "/>",
                            "<input type=\"checkbox\" title=\"enabled\" " + (enabled == 1 ? "checked=\"checked\"" : "") + "/>",
                            "<a href=\"" + General.PathPrefix() + "configuration/HelpdeskEmail/HelpdeskEmailActions.aspx?action=changetemplatetext\" class=\"changetemplate\"><img src=\"" + General.PathPrefix() + "images/edit.png\" /></a>",
                            "<a href=\"#\" class=\"altertextlanguages\" data-type=\"emailtemplate\" data-id=\"" + id + "\"><img alt=\"lang\" src=\"" + General.PathPrefix() + "images/translate.png\" /></a>"
                        });
                    LoggingController.InsertLogItem(ActionType.Insert, "Added 'Outgoing e-mail' template: '" + name + "'. (Outgoing e-mail templates)", name, User.Current());
                    UpdateController.Update(UpdateItem.OutgoingEmailTemplates);
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Emsg = ex.Message;
                returnObject.Error = true;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Deletes a template, logs it under the name sent by the client, removes it from the cache
        /// and signals the template configuration item.
        /// </summary>
        private static void DeleteTemplate()
        {
            HttpContext context = HttpContext.Current;

            int id = int.Parse(context.Request["templateid"]);
            Page page = (Page)HttpContext.Current.Handler;

            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                // The plain "ok" written here is discarded by the Clear below, so the client only
                // receives the JSON.
                DB.ExecuteDataset(@"DELETE FROM htblemailtemplates WHERE templateid=@p1", DB.NewDBParameter("@p1", id));
                page.Response.Write("ok");
                // The logged name comes from the request, because the row is already gone.
                LoggingController.InsertLogItem(ActionType.Delete, "Deleted 'Outgoing e-mail' template: '" + context.Request["name"] + "'. (Outgoing e-mail templates)", context.Request["name"], User.Current());
                // The cache entry is dropped after the database row.
                EmailTemplateController.DeleteEmailTemplate(id);
                UpdateController.Update(UpdateItem.OutgoingEmailTemplates);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Clear();
            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Lists the ticket types still selectable for a template of reply type "art", given the
        /// states chosen so far in "stateid". When editing, "origid" is the template's own id, so
        /// its own links do not block it. Rows go back as [id, name, icon], ordered by type name.
        /// </summary>
        private static void TypesNotInState()
        {
            string condition;

            JsReturnObject returnObject = new JsReturnObject();

            HttpContext context = HttpContext.Current;
            string origid;
            Page page = (Page)HttpContext.Current.Handler;
            // stateid is split before the try, so the field must be in the request. An empty field
            // gives one empty entry, which the loop skips.
            string[] stateIds = context.Request["stateid"].Split(',');

            try
            {
                origid = context.Request["origid"] ?? "";

                condition = "";
                // Each non-empty id adds one OR term.
                foreach (string stateid in stateIds)
                {
                    if (stateid != "")
                    {
                        if (condition != "")
                        {
                            condition += " OR ";
                        }

                        // State ids are parsed as integers before being concatenated into the SQL
                        // filter. A non-numeric id throws, and an empty id is skipped, so "4,,7"
                        // gives "ticketstateid = 4 OR ticketstateid = 7".
                        condition = condition + "htblemailtemplatesticketstates.ticketstateid = " + int.Parse(stateid);
                    }
                }

                if (condition != "")
                {
                    // Example: "4,7" yields " AND (htblemailtemplatesticketstates.ticketstateid =
                    // 4 OR htblemailtemplatesticketstates.ticketstateid = 7)". An empty list adds
                    // nothing, so the state does not restrict the subquery.
                    condition = " AND (" + condition + ")";
                }

                // Lists ticket types that can still be picked for a template of reply type "art".
                // A type stays available as long as some type-priority pair is not yet covered by
                // another template of that reply type limited to the chosen states. Pairs are
                // compared as "typeid-priority" strings, for example "3-2".
                DataTable data = DB.ExecuteDataset(@"SELECT DISTINCT tickettypeid, typename, icon FROM htbltickettypes CROSS JOIN htblpriorities
                                                        WHERE     (CONVERT(nvarchar(255), htbltickettypes.tickettypeid) + '-' + CONVERT(nvarchar(255), htblpriorities.priority) NOT IN
                                                        (SELECT     CONVERT(nvarchar(255), htblemailtemplatestickettypes.tickettypeid) + '-' + CONVERT(nvarchar(255), htblpriorities_1.priority) AS Expr1
                                                        FROM          htblemailtemplatestickettypes INNER JOIN
                                                                        htblemailtemplates ON htblemailtemplates.templateid = htblemailtemplatestickettypes.templateid INNER JOIN
                                                                        htblemailtemplatesticketstates ON htblemailtemplatesticketstates.templateid = htblemailtemplates.templateid RIGHT OUTER JOIN 
                                                                        htblemailtemplatespriorities LEFT OUTER JOIN
                                                                        htblpriorities AS htblpriorities_1 ON htblemailtemplatespriorities.priority = htblpriorities_1.priority ON
                                                                        htblemailtemplates.templateid = htblemailtemplatespriorities.templateid
                                                        WHERE (htblemailtemplates.replytype = @p2) " + condition + (origid == "" ? "" : " AND htblemailtemplates.templateid <> @orig") + ")) ORDER BY typename", DB.NewDBParameter("@p2", context.Request["art"]), DB.NewDBParameter("@orig", origid));

                foreach (DataRow sid in data.Rows)
                {
                    returnObject.AddedRows.Add(new string[] { sid["tickettypeid"].ToString(), sid["typename"].ToString(), sid["icon"].ToString() });
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Lists the ticket states still open for an outgoing template of reply type "art". Unlike
        /// TypesNotInState and PriorityNotUsed, it takes no state or type filter, only the reply
        /// type and the optional origid. Rows go back as [id, name, color], ordered by state name.
        /// </summary>
        private static void UnfilledStates()
        {
            JsReturnObject returnObject = new JsReturnObject();

            HttpContext context = HttpContext.Current;
            string origid;
            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                // @orig is passed even when empty, but the query text names it only when origid is
                // set.
                origid = context.Request["origid"] ?? "";

                // Lists states for which at least one type-state-priority combination has no
                // outgoing template of reply type "art". The combination is matched as a
                // "type-state-priority" key, for example "3-1-2". A state drops out only when
                // every type and priority for it is covered.
                DataTable data = DB.ExecuteDataset(@"SELECT DISTINCT htblticketstates.ticketstateid, htblticketstates.statename, htblticketstates.color
                                                        FROM htbltickettypes CROSS JOIN htblticketstates CROSS JOIN htblpriorities
                                                        WHERE     ((CONVERT(nvarchar(255), htbltickettypes.tickettypeid) + '-' + CONVERT(nvarchar(255), htblticketstates.ticketstateid) + '-' + CONVERT(nvarchar(255), htblpriorities.priority)) NOT IN
                                                        (SELECT     CONVERT(nvarchar(255), htbltickettypes_1.tickettypeid) + '-' + CONVERT(nvarchar(255), htblticketstates_1.ticketstateid) + '-' + CONVERT(nvarchar(255), htblpriorities_1.priority) AS Expr1
                                                        FROM          htblticketstates AS htblticketstates_1 INNER JOIN
                                                                        htblemailtemplatesticketstates ON htblemailtemplatesticketstates.ticketstateid = htblticketstates_1.ticketstateid INNER JOIN
                                                                        htblemailtemplates ON htblemailtemplatesticketstates.templateid = htblemailtemplates.templateid RIGHT OUTER JOIN
                                                                        htblemailtemplatestickettypes LEFT OUTER JOIN
                                                                        htbltickettypes AS htbltickettypes_1 ON htblemailtemplatestickettypes.tickettypeid = htbltickettypes_1.tickettypeid ON 
                                                                        htblemailtemplates.templateid = htblemailtemplatestickettypes.templateid RIGHT OUTER JOIN 
                                                                        htblemailtemplatespriorities LEFT OUTER JOIN
                                                                        htblpriorities AS htblpriorities_1 ON htblemailtemplatespriorities.priority = htblpriorities_1.priority ON
                                                                        htblemailtemplates.templateid = htblemailtemplatespriorities.templateid
                                                        WHERE      (htblemailtemplates.outgoing = 1) AND (htblemailtemplates.replytype = @p1)" + (origid == "" ? "" : " AND htblemailtemplates.templateid <> @orig") + "))\n                                                        ORDER BY htblticketstates.statename", DB.NewDBParameter("@p1", context.Request["art"]), DB.NewDBParameter("@orig", origid));

                foreach (DataRow sid in data.Rows)
                {
                    returnObject.AddedRows.Add(new string[] { sid["ticketstateid"].ToString(), sid["statename"].ToString(), sid["color"].ToString() });
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Lists the priorities still free for a template of reply type "art", given the chosen
        /// states and types. A priority drops out once another template of that reply type links it
        /// together with one of the chosen states and one of the chosen types. Rows go back as [id,
        /// name, color], ordered by priority name.
        /// </summary>
        private static void PriorityNotUsed()
        {
            string condition;
            string condition2;

            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();
            string origid;
            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                origid = context.Request["origid"] ?? "";
                // Both lists must be in the request. Each non-empty id becomes one OR term and is
                // parsed as an integer.
                string[] stateIds = context.Request["stateid"].Split(',');
                string[] typeIds = context.Request["typeid"].Split(',');

                condition = "";
                foreach (string stateid in stateIds)
                {
                    if (stateid != "")
                    {
                        if (condition != "")
                        {
                            condition += " OR ";
                        }

                        condition = condition + "htblemailtemplatesticketstates.ticketstateid = " + int.Parse(stateid);
                    }
                }

                if (condition != "")
                {
                    condition = " AND (" + condition + ")";
                }

                condition2 = "";
                foreach (string typeid in typeIds)
                {
                    if (typeid != "")
                    {
                        if (condition2 != "")
                        {
                            condition2 += " OR ";
                        }

                        condition2 = condition2 + "htblemailtemplatestickettypes.tickettypeid = " + int.Parse(typeid);
                    }
                }

                // Example: states "2" and types "5,6" add " AND (...ticketstateid = 2) AND
                // (...tickettypeid = 5 OR ...tickettypeid = 6)".
                if (condition2 != "")
                {
                    condition2 = " AND (" + condition2 + ")";
                }

                // Lists priorities not yet used by a template of this reply type for the chosen
                // states and types. Both id lists go into the SQL only as parsed integers.
                DataTable data = DB.ExecuteDataset(@"SELECT DISTINCT priority, name, color FROM htblpriorities
                                                        WHERE     (priority NOT IN
                                                        (SELECT     htblemailtemplatespriorities.priority
                                                        FROM          htblemailtemplatespriorities INNER JOIN
                                                                        htblemailtemplatestickettypes ON htblemailtemplatestickettypes.templateid = htblemailtemplatespriorities.templateid INNER JOIN
                                                                        htblemailtemplates ON htblemailtemplates.templateid = htblemailtemplatestickettypes.templateid INNER JOIN
                                                                        htblemailtemplatesticketstates ON htblemailtemplatesticketstates.templateid = htblemailtemplates.templateid
                                                        WHERE (htblemailtemplates.replytype = @p2) " + condition + condition2 + (origid == "" ? "" : " AND htblemailtemplates.templateid <> @orig") + ")) ORDER BY htblpriorities.name", DB.NewDBParameter("@p2", context.Request["art"]), DB.NewDBParameter("@orig", origid));

                foreach (DataRow sid in data.Rows)
                {
                    returnObject.AddedRows.Add(new string[] { sid["priority"].ToString(), sid["name"].ToString(), sid["color"].ToString() });
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Saves the text and subject of one incoming template by id and answers with JSON that has
        /// no rows.
        /// </summary>
        private static void ChangeTemplateTextIN()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;

            int id = int.Parse(context.Request["id"]);
            string text = context.Request["text"];
            string subject = context.Request["subject"];

            try
            {
                // Incoming templates store text and subject only, with no checksum or logging.
                DB.ExecuteNonQuery(@"UPDATE htblemailtemplates SET text=@p1, subject=@p2 WHERE templateid=@p3", DB.NewDBParameter("@p1", text), DB.NewDBParameter("@p2", subject), DB.NewDBParameter("@p3", id));
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Builds one status row per mail account: id, status code, address, display name, incoming
        /// message, outgoing message and last-tried time. Status codes are 0 ok, 1 error, 2 no mail
        /// server configured, 3 service down, and 4 not yet tried. "-1" in a message column marks
        /// that direction as disabled. When method is true, the result is returned without being
        /// written to the response.
        /// </summary>
        public static JsReturnObject TestEmailAccounts(bool method = false, string dateformattime = "")
        {
            // An empty format falls back to the current user's date format. The value "-1" selects
            // a fixed "yyyy,MM,dd,HH,mm" layout that callers can split on commas.
            dateformattime = dateformattime == "" ? User.Current().DateTimeFormat : dateformattime == "-1" ? "yyyy,MM,dd,HH,mm" : dateformattime;
            JsReturnObject returnObject = new JsReturnObject();

            try
            {
                // TOP 1 picks a single flagged server, and a null result means no server is
                // flagged.
                object result = DB.ExecuteScalar("SELECT TOP 1 Servername FROM tsysASServers WHERE mailserver = 1");
                // ServiceDown gets "" when no server is flagged. Its answer is not used in that
                // case, because the null check in the loop comes first.
                bool ticketservicedown = General.ServiceDown(result == null ? "" : result.ToString());

                // The two message columns exist only in this in-memory table, as scratch space
                // while each row is translated.
                DataTable users = DB.ExecuteDataset("SELECT * FROM htblemailaccounts");
                users.Columns.Add("emsgincoming", typeof(string));
                users.Columns.Add("emsgoutgoing", typeof(string));

                // The checks run in this order for each row: no mail server gives 2, service down
                // gives 3, never tried gives 4, and only then are the stored error codes turned
                // into text.
                foreach (DataRow row in users.Rows)
                {
                    // With no server flagged as mail server, every account gets status 2 and the
                    // stored error codes are never read.
                    if (result == null)
                    {
                        returnObject.AddedRows.Add(new string[] { row["accountid"].ToString(), "2", row["address"].ToString(), row["displayname"].ToString(), (Utils.FixDbNull<bool>(row["noincoming"])) ? "-1" : "", (Utils.FixDbNull<bool>(row["nooutgoing"])) ? "-1" : "", "" });
                    }
                    else if (ticketservicedown)
                    {
                        returnObject.AddedRows.Add(new string[] { row["accountid"].ToString(), "3", row["address"].ToString(), row["displayname"].ToString(), (Utils.FixDbNull<bool>(row["noincoming"])) ? "-1" : "", (Utils.FixDbNull<bool>(row["nooutgoing"])) ? "-1" : "", "" });
                    }
                    else if (row["lasttried"].ToString() == "")
                    {
                        // A NULL lasttried prints as "". EditAccount and UpdateHelpDeskMailConfig
                        // write NULL to bring accounts back to this state.
                        returnObject.AddedRows.Add(new string[] { row["accountid"].ToString(), "4", row["address"].ToString(), row["displayname"].ToString(), (Utils.FixDbNull<bool>(row["noincoming"])) ? "-1" : "", (Utils.FixDbNull<bool>(row["nooutgoing"])) ? "-1" : "", "" });
                    }
                    else
                    {
                        // Incoming and outgoing error codes use different numbering. Connection
                        // and login are 2 and 6 for incoming but 8 and 9 for outgoing. Any
                        // unlisted code is reported as "Unknown error.".
                        switch (int.Parse(row["errorincoming"].ToString()))
                        {
                            // errorincoming must hold a number whenever lasttried is set. A parse
                            // failure ends the loop, so no further rows are added and the response
                            // carries Error.
                            case 0:
                                row["emsgincoming"] = "";
                                break;

                            case 1:
                                row["emsgincoming"] = "Unknown error.";
                                break;

                            case 2:
                                row["emsgincoming"] = "Connection error.";
                                break;

                            case 3:
                                row["emsgincoming"] = "Inbox folder not found.";
                                break;

                            case 4:
                                row["emsgincoming"] = "Archive folder not found.";
                                break;

                            case 5:
                                row["emsgincoming"] = "Trash folder not found.";
                                break;

                            case 6:
                                row["emsgincoming"] = "Login error.";
                                break;

                            case 7:
                                row["emsgincoming"] = "Wrong encryption key.";
                                break;

                            default:
                                row["emsgincoming"] = "Unknown error.";
                                break;
                        }

                        // Codes 10 and 11 exist only for outgoing mail, and codes 2 and 6 fall to
                        // the default here.
                        switch (int.Parse(row["erroroutgoing"].ToString()))
                        {
                            case 0:
                                row["emsgoutgoing"] = "";
                                break;

                            case 1:
                                row["emsgoutgoing"] = "Unknown error.";
                                break;

                            case 3:
                                row["emsgoutgoing"] = "Inbox folder not found.";
                                break;

                            case 4:
                                row["emsgoutgoing"] = "Archive folder not found.";
                                break;

                            case 5:
                                row["emsgoutgoing"] = "Trash folder not found.";
                                break;

                            case 7:
                                row["emsgoutgoing"] = "Wrong encryption key.";
                                break;

                            case 8:
                                row["emsgoutgoing"] = "Connection error.";
                                break;

                            case 9:
                                row["emsgoutgoing"] = "Login error.";
                                break;

                            case 10:
                                row["emsgoutgoing"] = "Security error";
                                break;

                            case 11:
                                row["emsgoutgoing"] = "User password or/and SSL error.";
                                break;

                            default:
                                row["emsgoutgoing"] = "Unknown error.";
                                break;
                        }

                        if (row["emsgincoming"].ToString() == "" && row["emsgoutgoing"].ToString() == "")
                        {
                            // Status 0 shows the last test time in dateformattime. The "-1" layout
                            // gives five comma-separated numbers: year, month, day, hour and
                            // minute.
                            returnObject.AddedRows.Add(new string[] { row["accountid"].ToString(), "0", row["address"].ToString(), row["displayname"].ToString(), (Utils.FixDbNull<bool>(row["noincoming"])) ? "-1" : "", (Utils.FixDbNull<bool>(row["nooutgoing"])) ? "-1" : "", ((DateTime)row["lasttried"]).ToString(dateformattime) });
                        }
                        else
                        {
                            // When a direction has no error, its column shows "-1" if that
                            // direction is disabled and is empty otherwise. When it has an error,
                            // the error text replaces that marker.
                            returnObject.AddedRows.Add(new string[] { row["accountid"].ToString(), "1", row["address"].ToString(), row["displayname"].ToString(), row["emsgincoming"].ToString() == "" ? (Utils.FixDbNull<bool>(row["noincoming"])) ? "-1" : "" : row["emsgincoming"].ToString(), row["emsgoutgoing"].ToString() == "" ? (Utils.FixDbNull<bool>(row["nooutgoing"])) ? "-1" : "" : row["emsgoutgoing"].ToString(), ((DateTime)row["lasttried"]).ToString(dateformattime) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are returned without being written to the error log.
                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            // With method true, the caller gets the object and the response is left alone. The
            // default path writes the JSON to the current Page's response, so it needs a Page
            // handler.
            if (!method)
            {
                ((Page)(HttpContext.Current.Handler)).Response.Write(returnObject.GetJson());
            }

            return returnObject;
        }

        /// <summary>
        /// Tests IMAP and SMTP settings live. It returns {"1","ok"} or {"0", message}. When encoded
        /// is "1", the password is the stored encrypted value and is decrypted with the
        /// application's key hash first. Missing folders are created on the server, not only
        /// checked, so a test can change the mailbox.
        /// </summary>
        private static string[] TestEmailAdd(string mailserver, bool ssl, string username, string password, int serverport, string inboxfolders, string archivefolder, string smtpserver, int smtpport, string trashfolder, string encoded)
        {
            // The credential settings are read from Application even when encoded is not "1" and
            // nothing is decoded.
            HttpContext current = HttpContext.Current;
            PasswordEncryption pwdEncrypt = ((CredentialEncryption)current.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
            int? hash = ((CredentialEncryption)current.Application["CredentialEncryption"]).credentialEncryptionHash;

            if (encoded == "1") password = pwdEncrypt.DecodePassword(password, hash);
            // The IMAP session is disposed by the using block, including when a folder step
            // returns early.
            using (Imap imap = new global::Rebex.Net.Imap())
            {
                try
                {
                    // The configured timeout is stored in seconds, and the IMAP client expects
                    // milliseconds, so 30 becomes 30000.
                    imap.Timeout = int.Parse(DB.ExecuteScalar("SELECT timeout FROM htblemailsetup").ToString()) * 1000;
                    // A true ssl flag means implicit TLS from the first byte. STARTTLS is never
                    // tried here.
                    imap.Connect(mailserver, serverport, ssl ? global::Rebex.Net.SslMode.Implicit : global::Rebex.Net.SslMode.None);
                    // A failure to connect or log in returns the exception text as the result.
                    imap.Login(username, password);
                }
                catch (Exception ex)
                {
                    return new[] { "0", ex.Message };
                }
                // Folder names are listed only to build the hint shown when a folder cannot be
                // created.
                Rebex.Net.ImapFolderCollection folders = imap.GetFolderList();
                String possiblefolders = "";
                foreach (global::Rebex.Net.ImapFolder ifolder in folders)
                {
                    // Example: folders INBOX, Sent and Trash give the hint "INBOX, Sent, Trash".
                    if (possiblefolders != "") possiblefolders += ", ";
                    possiblefolders += ifolder.Name;
                }

                // The archive folder list is split on commas. Inbox folders are split on commas
                // or semicolons, since the account forms separate them with semicolons.
                foreach (var fooder in archivefolder.Split(','))
                {
                    // Archive names are split on commas only and are not trimmed.
                    if (!imap.FolderExists(fooder))
                    {
                        // A missing folder is created. Only a failed creation stops the test, at
                        // the first such folder.
                        try { imap.CreateFolder(fooder); }
                        catch { return new[] { "0", "Archive folder '" + fooder + "' not found. Possible foldernames are: " + possiblefolders }; }
                    }
                }

                // Empty entries are dropped and names are trimmed, so "INBOX; Support" checks
                // INBOX and Support.
                foreach (var fooder in inboxfolders.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))
                {
                    if (!imap.FolderExists(fooder))
                    {
                        try { imap.CreateFolder(fooder); }
                        catch { return new[] { "0", "Inbox folder '" + fooder + "' not found. Possible foldernames are: " + possiblefolders }; }
                    }
                }

                // The trash folder is a single name and is neither split nor trimmed.
                if (!imap.FolderExists(trashfolder))
                {
                    try { imap.CreateFolder(trashfolder); }
                    catch { return new[] { "0", "The folder '" + trashfolder + "' not found. Possible foldernames are: " + possiblefolders }; }
                }

                // The SMTP check is a plain TCP connection, made only after every IMAP step has
                // passed.
                TcpClient client = new TcpClient();
                try
                {
                    client.Connect(smtpserver, smtpport);

                    if (client.Connected)
                    {
                        // Only the first line is read, through a reader on the client's stream.
                        StreamReader streamreader = new StreamReader(client.GetStream());
                        // An SMTP server greets with a 220 reply. Anything else on the first line
                        // counts as a failed connection. Only the greeting is read, and no login
                        // is attempted.
                        if (!streamreader.ReadLine().Contains("220")) return new[] { "0", "Cannot connect to the SMTP server '" + smtpserver + "' on port " + smtpport + "." };
                    }
                }
                catch (Exception ex)
                {
                    return new[] { "0", "Cannot connect to the SMTP server '" + smtpserver + "' on port " + smtpport + ". " + ex.Message };
                }
                finally
                {
                    // The TCP client is closed on every path, including the early return after a
                    // bad greeting.
                    client.Close();
                }

                // Reached only when the IMAP login, all folder steps and the SMTP greeting
                // succeeded.
                return new[] { "1", "ok" };
            }
        }

        /// <summary>
        /// Runs TestEmailAdd with the form's values and answers with one row holding only its
        /// message text, "ok" or the failure reason. The success flag at index 0 is not sent, and
        /// Error stays false when the test fails. Error is set only when reading the form or
        /// running the test throws.
        /// </summary>
        private static void TestEmailAccount()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                // ssl is true only for the exact value "1". Both ports go through int.Parse, so an
                // empty port throws and comes back as Error.
                String[] answer = TestEmailAdd(context.Request["mailserver"], context.Request["ssl"] == "1",
                    context.Request["username"], context.Request["password"], int.Parse(context.Request["serverport"]),
                    context.Request["inboxfolders"], context.Request["archivefolder"], context.Request["SMTPserver"],
                    int.Parse(context.Request["SMTPport"]), context.Request["trashfolder"], context.Request["encoded"]);

                returnObject.AddedRows.Add(new string[] { answer[1] });
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Creates a dispatching rule from numbered form fields (conditiontype1, actiontype1 and so
        /// on). The rule is enabled and placed after the last rule, and the response is a
        /// ready-made table row. Nothing is saved when the name is empty or the checksum fails.
        /// </summary>
        private static void AddRule()
        {
            var returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            int ruleid;

            try
            {
                // name and description are stored as sent. The description is HTML-encoded only in
                // the response row.
                string name = context.Request["name"];
                string description = context.Request["description"];
                // The counts are the highest row index the form used. Missing rows (removed
                // conditions or actions) are skipped.
                int conditioncount = int.Parse(context.Request["nrofconditions"]);
                int actioncount = int.Parse(context.Request["nrofactions"]);

                // stopdispatching is true only for "on" and is stored as 1 or 0.
                bool stopdispatching = (context.Request["stopdispatching"] ?? "") == "on";

                // Nothing is saved unless the checksum over the name plus the first condition text
                // matches.
                if (name != "" && General.ValidChecksum(context.Request["chksm"], name + context.Request["conditiontext1"]))
                {
                    // Example: with rules at sortorder 1 to 4, MAX is 4 and the new rule gets 5.
                    int sortorder = 0;
                    try
                    {
                        // A new rule goes after the last one. With no rules, MAX is NULL, the
                        // parse fails, and the rule gets sortorder 1.
                        int.TryParse(DB.ExecuteScalar(@"SELECT MAX(sortorder) FROM htblspecialrules").ToString(), out sortorder);
                    }
                    catch { }
                    // ++sortorder is applied as the parameter is built, so the stored value is MAX
                    // plus one.
                    DB.ExecuteInsert(@"INSERT INTO htblspecialrules (name, description, sortorder, stopdispatching, enabled) VALUES (@p1, @p2, @p3, @p4, 1)", out ruleid,
                        DB.NewDBParameter("@p1", name), DB.NewDBParameter("@p2", description), DB.NewDBParameter("@p3", ++sortorder), DB.NewDBParameter("@p4", stopdispatching ? 1 : 0));

                    // The rule row and its log entry exist before any condition or action is
                    // written.
                    LoggingController.InsertLogItem(ActionType.Insert, "Added new ticket dispatching rule: '" + name + "'. (Ticket dispatching)", name, User.Current());

                    // Conditions and actions start at index 1, while the account alias loop starts
                    // at 0.
                    for (int i = 1; i <= conditioncount; i++)
                    {
                        // A condition is saved when its type field is present, and its condition
                        // and text fields are passed as sent.
                        if (context.Request["conditiontype" + i] != null)
                        {
                            DB.ExecuteDataset(@"INSERT INTO htblspecialrulesconditions (ruleid, type, condition, text) VALUES (@p1,@p2,@p3,@p4)",
                                DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p2", context.Request["conditiontype" + i]), DB.NewDBParameter("@p3", context.Request["conditioncondition" + i]), DB.NewDBParameter("@p4", context.Request["conditiontext" + i]));
                        }
                    }

                    for (int i = 1; i <= actioncount; i++)
                    {
                        if (context.Request["actiontype" + i] != null)
                        {
                            // Action type 6 creates an event task with agents and teams. Type 7
                            // stores the follow-up days, or -99999 when followuptype is "0". Type
                            // 8 always stores 1. Other types store the chosen option.
                            if (context.Request["actiontype" + i] == "6")
                            {
                                // This check runs before the task row for this action is written,
                                // but the rule's conditions and earlier actions are already saved.
                                if (context.Request["tasktypeselect" + i] == null)
                                    throw new Exceptions.CustomException("No event type selected. If there are none, please create one at 'Configuration > General Settings'");
                                int taskid;
                                DB.ExecuteInsert(@"INSERT INTO htblspecialrulestasks (ruleid, typeid, minutesdelay, minutesrequired, title, description, allday, showtoteam) VALUES (@p1,@p3,@p4,@p5,@p6,@p7,@p8,@p9)",
                                out taskid,
                                    DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p3", context.Request["tasktypeselect" + i]), DB.NewDBParameter("@p4", context.Request["taskdelay" + i]), DB.NewDBParameter("@p5", context.Request["taskrequired" + i]), DB.NewDBParameter("@p6", context.Request["tasktitle" + i]), DB.NewDBParameter("@p7", context.Request["taskdescription" + i]), DB.NewDBParameter("@p8", context.Request["allday" + i] == "on" ? 1 : 0), DB.NewDBParameter("@p9", context.Request["showtoteam" + i] == "on" ? 1 : 0));

                                // Agents and teams arrive as JSON objects keyed by index, each
                                // with an id and an editAllowed flag. Json.NET reads whole numbers
                                // as long, so the cast to long comes before the cast to int.
                                Dictionary<int, Dictionary<string, object>> agentIds = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<string, object>>>(context.Request["agents" + i]);

                                if (agentIds != null)
                                {
                                    foreach (var agentIdDict in agentIds.Values)
                                    {
                                        int agentId = (int)((long)agentIdDict["id"]);
                                        // editAllowed must be a JSON boolean for this cast.
                                        bool editAllowed = (bool)agentIdDict["editAllowed"];

                                        DB.ExecuteNonQuery(@"INSERT INTO htblspecialrulestaskagents (ruletaskid,agentid,editallowed) VALUES (@taskid, @agentid, @editallowed)",
                                            DB.NewDBParameter("@taskid", taskid), DB.NewDBParameter("@agentid", agentId), DB.NewDBParameter("@editallowed", editAllowed));
                                    }
                                }

                                Dictionary<int, Dictionary<string, object>> teamIds = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<string, object>>>(context.Request["teams" + i]);

                                if (teamIds != null)
                                {
                                    foreach (var teamIdDict in teamIds.Values)
                                    {
                                        int teamId = (int)((long)teamIdDict["id"]);
                                        bool editAllowed = (bool)teamIdDict["editAllowed"];

                                        DB.ExecuteNonQuery(@"INSERT INTO htblspecialrulestaskteams (ruletaskid, teamid, editallowed) VALUES (@taskid, @teamid, @editallowed)",
                                            DB.NewDBParameter("@taskid", taskid), DB.NewDBParameter("@teamid", teamId), DB.NewDBParameter("@editallowed", editAllowed));
                                    }
                                }
                            }
                            else if (context.Request["actiontype" + i] == "7")
                            {
                                // Type 7 is stored with the literal 7 here, while EditRule passes
                                // the submitted string "7".
                                DB.ExecuteDataset(@"INSERT INTO htblspecialrulesactions (ruleid, type, typeid) VALUES (@p1,@p2,@p3)",
                                    DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p2", 7), DB.NewDBParameter("@p3", context.Request["followuptype" + i] == "0" ? "-99999" : context.Request["followupdays" + i]));
                            }
                            else if (context.Request["actiontype" + i] == "8")
                            {
                                // Type 8 ignores any submitted option and stores 1 as typeid.
                                DB.ExecuteDataset(@"INSERT INTO htblspecialrulesactions (ruleid, type, typeid) VALUES (@p1,@p2,@p3)",
                                    DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p2", 8), DB.NewDBParameter("@p3", 1));
                            }
                            else
                            {
                                DB.ExecuteDataset(@"INSERT INTO htblspecialrulesactions (ruleid, type, typeid) VALUES (@p1,@p2,@p3)",
                                    DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p2", context.Request["actiontype" + i]), DB.NewDBParameter("@p3", context.Request["actionaction" + i]));
                            }
                        }
                    }

                    // The row holds the id, the name, the encoded description, down and up arrows,
                    // the enabled box (already checked, to match the insert), the stop-processing
                    // box and an edit link keyed by ruleid.
                    string[] newrule = new string[] { ruleid.ToString(), name, HttpUtility.HtmlEncode(description), "<a href=\"#\" class=\"down\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_down.png\" /></a><a href=\"#\" class=\"up\"><img src=\"" + General.PathPrefix() + "img/ContextMenu/arrow_up.png\" /></a>", "<input type=\"checkbox\" title=\"enabled\" name=\"enabled\" checked=\"checked\"/>", "<input type=\"checkbox\" title=\"stopdispatching\" name=\"stopdispatching\" " + (stopdispatching ? "checked=\"checked\"" : "") + "/>", "<a href=\"#\" class=\"editdispatchingrule\" rel=\"" + ruleid + "\"><img alt=\"\" src=\"" + General.PathPrefix() + "images/edit.png\"/></a>" };
                    returnObject.AddedRows.Add(newrule);

                    UpdateController.Update(UpdateItem.HelpDeskConfig);
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Returns one lookup list for the rule editor, chosen by the type parameter, as Items in
        /// ReturnValues. Each item has an id and an HTML-encoded name, and agents also carry
        /// active.
        /// </summary>
        private static void GetData()
        {
            string query = "";
            var returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // Type selects the lookup list. Types 5 and 9 both return agents with their active
            // flag. Any other type returns no Items at all.
            int type = int.Parse(context.Request["type"]);
            try
            {

                // Types 1 to 4 give ticket types, states, priorities and teams, in that order.
                switch (type)
                {
                    case 1:
                        query = "SELECT tickettypeid AS id, typename AS name FROM htbltickettypes ORDER BY name";
                        break;

                    case 2:
                        query = "SELECT ticketstateid AS id, statename AS name FROM htblticketstates ORDER BY name";
                        break;

                    case 3:
                        // Priorities are ordered by sortorder, and the other lists by name.
                        query = "SELECT priority AS id, name AS name FROM htblpriorities ORDER BY sortorder";
                        break;

                    case 4:
                        query = "SELECT teamid AS id, teamname AS name FROM htblteams ORDER BY name";
                        break;

                    case 5:
                    case 9:
                        // Users with userid 0 or below are left out of the agent list.
                        query = @"SELECT htblagents.agentid AS id, htblusers.name, htblagents.active
                                    FROM htblagents JOIN htblusers ON htblagents.userid = htblusers.userid WHERE htblusers.userid > 0 ORDER BY htblusers.name";
                        break;
                }

                if (query != "")
                {
                    DataTable dt = DB.ExecuteDataset(query);
                    var retObj = new Dictionary<string, object>();

                    var items = new List<Dictionary<string, object>>();
                    foreach (DataRow row in dt.Rows)
                    {
                        var item = new Dictionary<string, object>();
                        item.Add("id", row["id"].ToString());
                        // Names are HTML-encoded before they reach the client.
                        item.Add("name", HttpUtility.HtmlEncode((string)row["name"]));
                        if (type == 5 || type == 9)
                            item.Add("active", (bool)row["active"]);
                        items.Add(item);
                    }
                    // The list goes into ReturnValues under "Items" rather than into AddedRows.
                    retObj.Add("Items", items);
                    returnObject.ReturnValues = retObj;
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Deletes one dispatching rule by ruleid and logs its name.
        /// </summary>
        private static void DeleteRule()
        {
            var returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {

                int ruleid = int.Parse(context.Request["ruleid"]);

                // The name is read before the delete so the log can name the rule.
                string value = (string)DB.ExecuteScalar(@"Select name from htblspecialrules where ruleid=@p1", DB.NewDBParameter("@p1", ruleid));

                DB.ExecuteNonQuery(@"DELETE FROM htblspecialrules WHERE ruleid=@p1", DB.NewDBParameter("@p1", ruleid));

                LoggingController.InsertLogItem(ActionType.Delete, "Deleted ticket dispatching rule: '" + value + "'. (E-mail account)", value, User.Current());
                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Renames a dispatching rule, and also saves its description when one is sent.
        /// </summary>
        private static void EditRuleName()
        {
            HttpContext context = HttpContext.Current;
            var returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;

            int id;
            string newname;
            string description;
            string oldname;

            try
            {
                id = int.Parse(context.Request["ruleid"]);
                // Inline edits send only "value", which is then used as the name, and the stored
                // description is kept. The full form sends both fields separately.
                newname = context.Request["name"] ?? context.Request["value"];
                description = context.Request["description"];
                
                oldname = (string)DB.ExecuteScalar(@"Select name from htblspecialrules where ruleid=@p1", DB.NewDBParameter("@p1", id));
                // Example: an inline edit sends no description, so the SET lists only name and the
                // stored description stays. A full-form request with an empty description sends ""
                // and clears it. @p2 is added on both paths but used only when the SET names it.
                DB.ExecuteNonQuery(@"UPDATE htblspecialrules SET name=@p1" + (description == null ? "" : ", description=@p2") + " WHERE ruleid=@p3", DB.NewDBParameter("@p1", newname), DB.NewDBParameter("@p2", description ?? ""), DB.NewDBParameter("@p3", id));

                // The echo uses value even when the name came from the name field.
                returnObject.AddedRows.Add(new string[] { context.Request["value"] });

                LoggingController.InsertLogItem(ActionType.Update, "Altered ticket dispatching rule: '" + oldname + "'. (Ticket dispatching)", User.Current());
                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
                returnObject.AddedRows.Add(new string[] { context.Request["originalvalue"] });
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Replaces a rule's name, description, stop flag, conditions, actions and tasks from the
        /// same numbered fields that AddRule reads. sortorder and enabled are not touched. Nothing
        /// is written when the name is empty or the checksum fails.
        /// </summary>
        private static void EditRule()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;

            // i is shared by the condition and action loops.
            int i;

            string name;
            string description;
            int ruleid;
            bool stopdispatching;

            try
            {
                name = context.Request["name"];
                description = context.Request["description"];

                int conditioncount = int.Parse(context.Request["nrofconditions"]);
                int actioncount = int.Parse(context.Request["nrofactions"]);

                ruleid = int.Parse(context.Request["id"]);
                stopdispatching = (context.Request["stopdispatching"] ?? "") == "on";

                if (name != "" && General.ValidChecksum(context.Request["chksm"], name + context.Request["conditiontext1"]))
                {
                    // The old name is read for the log before the row is updated.
                    string oldvalue = (string)DB.ExecuteScalar(@"Select name from htblspecialrules where ruleid=@p1", DB.NewDBParameter("@p1", ruleid));
                    DB.ExecuteNonQuery(@"UPDATE htblspecialrules SET name=@p1, description=@p2, stopdispatching=@p5 WHERE ruleid=@p4", DB.NewDBParameter("@p1", name),
                        DB.NewDBParameter("@p2", description), DB.NewDBParameter("@p4", ruleid), DB.NewDBParameter("@p5", stopdispatching ? 1 : 0));

                    // Conditions, actions and tasks are deleted and re-inserted from the form, so
                    // the rule's rows always match the last save.
                    DB.ExecuteNonQuery(@"DELETE FROM htblspecialrulesconditions WHERE ruleid=@p1", DB.NewDBParameter("@p1", ruleid));
                    DB.ExecuteNonQuery(@"DELETE FROM htblspecialrulesactions WHERE ruleid=@p1", DB.NewDBParameter("@p1", ruleid));
                    DB.ExecuteNonQuery(@"DELETE FROM htblspecialrulestasks WHERE ruleid=@p1", DB.NewDBParameter("@p1", ruleid));

                    LoggingController.InsertLogItem(ActionType.Update, "Altered ticket dispatching rule: '" + oldvalue + "'. (Ticket dispatching)", User.Current());
                    for (i = 1; i <= conditioncount; i++)
                    {
                        if (context.Request["conditiontype" + i] != null)
                        {
                            DB.ExecuteDataset(@"INSERT INTO htblspecialrulesconditions (ruleid, type, condition, text) VALUES (@p1,@p2,@p3,@p4)",
                                DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p2", context.Request["conditiontype" + i]), DB.NewDBParameter("@p3", context.Request["conditioncondition" + i]), DB.NewDBParameter("@p4", context.Request["conditiontext" + i]));
                        }
                    }

                    for (i = 1; i <= actioncount; i++)
                    {
                        if (context.Request["actiontype" + i] != null)
                        {
                            if (context.Request["actiontype" + i] == "6")
                            {
                                int taskid;
                                DB.ExecuteInsert(@"INSERT INTO htblspecialrulestasks (ruleid, typeid, minutesdelay, minutesrequired, title, description, allday, showtoteam) VALUES (@p1,@p3,@p4,@p5,@p6,@p7,@p8,@p9)",
                                out taskid,
                                    DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p3", context.Request["tasktypeselect" + i]), DB.NewDBParameter("@p4", context.Request["taskdelay" + i]), DB.NewDBParameter("@p5", context.Request["taskrequired" + i]), DB.NewDBParameter("@p6", context.Request["tasktitle" + i]), DB.NewDBParameter("@p7", context.Request["taskdescription" + i]), DB.NewDBParameter("@p8", context.Request["allday" + i] == "on" ? 1 : 0), DB.NewDBParameter("@p9", context.Request["showtoteam" + i] == "on" ? 1 : 0));

                                Dictionary<int, Dictionary<string, object>> agentIds = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<string, object>>>(context.Request["agents" + i]);

                                if (agentIds != null)
                                {
                                    foreach (var agentIdDict in agentIds.Values)
                                    {
                                        int agentId = (int)((long)agentIdDict["id"]);
                                        bool editAllowed = (bool)agentIdDict["editAllowed"];

                                        DB.ExecuteNonQuery(@"INSERT INTO htblspecialrulestaskagents (ruletaskid,agentid,editallowed) VALUES (@taskid, @agentid, @editallowed)",
                                            DB.NewDBParameter("@taskid", taskid), DB.NewDBParameter("@agentid", agentId), DB.NewDBParameter("@editallowed", editAllowed));
                                    }
                                }

                                Dictionary<int, Dictionary<string, object>> teamIds = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<string, object>>>(context.Request["teams" + i]);

                                if (teamIds != null)
                                {
                                    foreach (var teamIdDict in teamIds.Values)
                                    {
                                        int teamId = (int)((long)teamIdDict["id"]);
                                        bool editAllowed = (bool)teamIdDict["editAllowed"];

                                        DB.ExecuteNonQuery(@"INSERT INTO htblspecialrulestaskteams (ruletaskid, teamid, editallowed) VALUES (@taskid, @teamid, @editallowed)",
                                            DB.NewDBParameter("@taskid", taskid), DB.NewDBParameter("@teamid", teamId), DB.NewDBParameter("@editallowed", editAllowed));
                                    }
                                }
                            }
                            else if (context.Request["actiontype" + i] == "7")
                            {
                                // The type is the submitted string, which is "7" on this branch.
                                DB.ExecuteDataset(@"INSERT INTO htblspecialrulesactions (ruleid, type, typeid) VALUES (@p1,@p2,@p3)",
                                    DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p2", context.Request["actiontype" + i]), DB.NewDBParameter("@p3", context.Request["followuptype" + i] == "0" ? "-99999" : context.Request["followupdays" + i]));
                            }
                            else if (context.Request["actiontype" + i] == "8")
                            {
                                DB.ExecuteDataset(@"INSERT INTO htblspecialrulesactions (ruleid, type, typeid) VALUES (@p1,@p2,@p3)",
                                    DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p2", 8), DB.NewDBParameter("@p3", 1));
                            }
                            else
                            {
                                DB.ExecuteDataset(@"INSERT INTO htblspecialrulesactions (ruleid, type, typeid) VALUES (@p1,@p2,@p3)", DB.NewDBParameter("@p1", ruleid), DB.NewDBParameter("@p2", context.Request["actiontype" + i]), DB.NewDBParameter("@p3", context.Request["actionaction" + i]));
                            }
                        }
                    }
                    // Three single-value rows are returned: the name, the encoded description,
                    // then the stop flag as "1" or "0".
                    returnObject.AddedRows.Add(new string[] { name });
                    returnObject.AddedRows.Add(new string[] { HttpUtility.HtmlEncode(description) });
                    returnObject.AddedRows.Add(new string[] { stopdispatching ? "1" : "0" });

                    UpdateController.Update(UpdateItem.HelpDeskConfig);
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Rewrites sortorder from the submitted id list. Example: ids "9,4,6" give rule 9 position
        /// 1, rule 4 position 2 and rule 6 position 3. Rules that are not listed keep their old
        /// positions.
        /// </summary>
        private static void DispatchingSort()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;
            // Positions follow the order of the submitted ids, starting at 1.
            string[] sortorder = context.Request["ids"].Split(',');

            try
            {
                int position = 1;

                foreach (string id in sortorder)
                {
                    // One UPDATE runs per id, and each id is passed as a string parameter.
                    DB.ExecuteNonQuery(@"UPDATE htblspecialrules SET sortorder = @p1 WHERE ruleid = @p2", DB.NewDBParameter("@p1", position), DB.NewDBParameter("@p2", id));
                    position++;
                }

                LoggingController.InsertLogItem(ActionType.Update, "Altered 'dispatching rules' positions. (Ticket dispatching)", User.Current());

                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Toggles one checkbox of a dispatching rule and logs the old and new values.
        /// </summary>
        private static void EnableDispatching()
        {

            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                // A request with "enabled" toggles enabled. Otherwise it toggles stopdispatching.
                // The value "1" means true.
                if (context.Request["enabled"] != null)
                {
                    // ruleid is passed as the raw request string.
                    bool oldvalue = (bool)DB.ExecuteScalar(@"Select enabled from htblspecialrules where ruleid = @ruleid", DB.NewDBParameter("@ruleid", context.Request["ruleid"]));
                    string value = (string)DB.ExecuteScalar(@"Select name from htblspecialrules where ruleid = @ruleid", DB.NewDBParameter("@ruleid", context.Request["ruleid"]));

                    // The stored value is true only for "1".
                    DB.ExecuteNonQuery("UPDATE htblspecialrules SET enabled = @p1 WHERE ruleid = @p2", DB.NewDBParameter("@p1", context.Request["enabled"] == "1"), DB.NewDBParameter("@p2", context.Request["ruleid"]));

                    // enabled must also parse as an integer here, because the logged new value is
                    // built from it.
                    LoggingController.InsertLogItem(ActionType.Update, "Altered 'Enabled' checkbox in rules table, row '" + value + "'.", oldvalue, Convert.ToBoolean(int.Parse(context.Request["enabled"])), User.Current(), "checkbox");
                }
                else
                {
                    bool oldvalue = (bool)DB.ExecuteScalar(@"Select stopdispatching from htblspecialrules WHERE ruleid = @ruleid", DB.NewDBParameter("@ruleid", context.Request["ruleid"]));
                    string value = (string)DB.ExecuteScalar(@"Select name from htblspecialrules where ruleid = @ruleid", DB.NewDBParameter("@ruleid", context.Request["ruleid"]));

                    DB.ExecuteNonQuery("UPDATE htblspecialrules SET stopdispatching = @p1 WHERE ruleid = @p2", DB.NewDBParameter("@p1", context.Request["stopdispatching"] == "1"), DB.NewDBParameter("@p2", context.Request["ruleid"]));

                    LoggingController.InsertLogItem(ActionType.Update, "Altered 'Stop processing' checkbox in rules table, row '" + value + "'.", oldvalue, Convert.ToBoolean(int.Parse(context.Request["stopdispatching"])), User.Current(), "checkbox");
                }

                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Creates an automatic closing rule: three stage times, each in hours or days, two mail
        /// flags with their messages, and the ticket types and states the rule covers. It checks
        /// the name, recalculates the stages of matching tickets, inserts the rule and its links,
        /// refreshes the cache and answers with a ready-made table row.
        /// </summary>
        private static void AddAutomaticClose()
        {
            HttpContext context = HttpContext.Current;
            string rulename;
            JsReturnObject returnObject = new JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;

            int time1a;
            int time2a;
            int time3a;
            int time1b;
            int time2b;
            int time3b;
            int mail1;
            int mail2;
            string[] tickettypes;
            string[] ticketstates;

            try
            {
                // All six stage fields must be integers. The b fields are the day flags, 1 for
                // days and 0 for hours.
                time1a = int.Parse(context.Request["time1a"]);
                time2a = int.Parse(context.Request["time2a"]);
                time3a = int.Parse(context.Request["time3a"]);
                time1b = int.Parse(context.Request["time1b"]);
                time2b = int.Parse(context.Request["time2b"]);
                time3b = int.Parse(context.Request["time3b"]);
                // The mail flags are 1 only for "on".
                mail1 = (context.Request["mail1"] ?? "") == "on" ? 1 : 0;
                mail2 = (context.Request["mail2"] ?? "") == "on" ? 1 : 0;
                string message1 = context.Request["message1"];
                string message2 = context.Request["message2"];
                // Types and states arrive comma separated, and both lists are used as they are,
                // with no emptiness test.
                tickettypes = context.Request["showntypes"].Split(',');
                ticketstates = context.Request["shownstates"].Split(',');
                rulename = context.Request["autoclosename"];

                // Names are required, limited to 150 characters, and unique across closing rules.
                if (string.IsNullOrEmpty(rulename))
                {
                    throw new Exceptions.CustomException("Name is required.");
                }

                if (rulename.Length > 150)
                {
                    throw new Exceptions.CustomException("The automatic closing name is limited to 150 characters.");
                }

                // The name check uses SQL equality, so the database collation decides whether case
                // matters.
                if (DB.ExecuteDataset(@"SELECT autocloseid FROM htblautomaticclose WHERE name = @name", DB.NewDBParameter("@name", rulename)).Rows.Count > 0)
                {
                    throw new Exceptions.CustomException("Automatic closing name already in use.");
                }

                // Ticket stages are recalculated before the rule is saved. An invalid type or
                // state list throws here and nothing is inserted.
                AutoCloseCalculation(time1a, time2a, time3a, time1b, time2b, time3b, tickettypes, ticketstates);

                int autocloseid = 0;
                // time1a to time3a go into time1 to time3, and time1b to time3b go into day1 to
                // day3. lastedited is set by the database.
                DB.ExecuteInsert(@"INSERT htblautomaticclose (time1,time2,time3,day1,day2,day3,mail1,mail2,message1,message2,lastedited,name) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,GETDATE(),@name)", out autocloseid,
                    DB.NewDBParameter("@p1", time1a), DB.NewDBParameter("@p2", time2a), DB.NewDBParameter("@p3", time3a), DB.NewDBParameter("@p4", time1b), DB.NewDBParameter("@p5", time2b), DB.NewDBParameter("@p6", time3b), DB.NewDBParameter("@p7", mail1), DB.NewDBParameter("@p8", mail2), DB.NewDBParameter("@p9", message1), DB.NewDBParameter("@p10", message2), DB.NewDBParameter("@name", rulename));

                LoggingController.InsertLogItem(ActionType.Insert, "Added new automatic ticket closing rule. (Automatic ticket closing)", User.Current());

                // These lists have already passed int.Parse inside AutoCloseCalculation.
                foreach (string type in tickettypes)
                {
                    DB.ExecuteNonQuery(@"INSERT htblautomaticclosetickettypes (autocloseid, tickettypeid) VALUES (@p1, @p2)", DB.NewDBParameter("@p1", autocloseid), DB.NewDBParameter("@p2", type));
                }

                foreach (string state in ticketstates)
                {
                    DB.ExecuteNonQuery(@"INSERT htblautomaticcloseticketstates (autocloseid, ticketstateid) VALUES (@p1, @p2)", DB.NewDBParameter("@p1", autocloseid), DB.NewDBParameter("@p2", state));
                }

                // UpdateAutomaticClosingRule refreshes the cached rule and returns it, and its
                // printed states and types fill the row.
                var automaticClosingRule = AutomaticClosingRuleController.UpdateAutomaticClosingRule(autocloseid);

                // Table row sent back: id, name, states, types, then for each stage a time input
                // with an hours/days select, a mail checkbox and a message link.
                string[] newrule = new string[] { 
                    autocloseid.ToString(), 
                    HttpUtility.HtmlEncode(rulename),
                    automaticClosingRule.PrintTicketStates(),
                    automaticClosingRule.PrintTicketTypes(),
                    "<input type=\"text\" value=\"" + time1a + "\" style=\"width: 50px; float: left; margin-left: 5px;\" title=\"time1a\" class=\"actime1 stylish\"/><select style=\"width: 60px; float: left; margin-left: 5px;\" title=\"time1b\" class=\"acday1 stylish\"><option value=\"0\">hours</option><option value=\"1\" " + (time1b == 1 ? "selected=\"selected\"" : "") + ">days</option></select>",
                    "<input type=\"checkbox\" title=\"mail1\" class=\"acmail1\" " + (mail1 == 1 ? "checked=\"checked\"" : "") + "/>", 
                    "<a class=\"alteritemlanguages\" data-type=\"autoclosemessage\" data-id=\"" + autocloseid + "\" href=\"#\"><img alt=\"\" src=\"" + General.PathPrefix() + "images/edit.png\" width=\"16\" height=\"16\"/></a>",
                    "<input type=\"text\" value=\"" + time2a + "\" style=\"width: 50px; float: left; margin-left: 5px;\" title=\"time2a\" class=\"actime2 stylish\"/><select style=\"width: 60px; float: left; margin-left: 5px;\" title=\"time2b\" class=\"acday2 stylish\"><option value=\"0\">hours</option><option value=\"1\" " + (time2b == 1 ? "selected=\"selected\"" : "") + ">days</option></select>",
                    "<input type=\"checkbox\" title=\"mail2\" class=\"acmail2\" " + (mail2 == 1 ? "checked=\"checked\"" : "") + "/>", 
                    "<a class=\"alteritemlanguages\" data-type=\"autoclosemessage\" data-id=\"" + autocloseid + "\" href=\"#\"><img alt=\"\" src=\"" + General.PathPrefix() + "images/edit.png\" width=\"16\" height=\"16\"/></a>",
                    "<input type=\"text\" value=\"" + time3a + "\" style=\"width: 50px; float: left; margin-left: 5px;\" title=\"time3a\" class=\"actime3 stylish\"/><select style=\"width: 60px; float: left; margin-left: 5px;\" title=\"time3b\" class=\"acday3 stylish\"><option value=\"0\">hours</option><option value=\"1\" " + (time3b == 1 ? "selected=\"selected\"" : "") + ">days</option></select>",
                    "<a class=\"alteritemlanguages\" data-type=\"autoclosemessage\" data-id=\"" + autocloseid + "\" href=\"#\"><img alt=\"\" src=\"" + General.PathPrefix() + "images/translate.png\" width=\"16\" height=\"16\"/></a>"
                };

                returnObject.AddedRows.Add(newrule);

                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Saves new stage times, day flags and mail flags for one rule from its table row. It
        /// recalculates ticket stages with the rule's stored types and states, updates the row,
        /// logs each mail flag that changed, refreshes the cache and signals HelpDeskConfig.
        /// </summary>
        private static void AutoCloseChange()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;

            int time1;
            int time2;
            int time3;
            int day1;
            int day2;
            int day3;
            int mail1;
            int mail2;
            int id;

            try
            {
                time1 = int.Parse(context.Request["time1"]);
                time2 = int.Parse(context.Request["time2"]);
                time3 = int.Parse(context.Request["time3"]);
                day1 = int.Parse(context.Request["day1"]);
                day2 = int.Parse(context.Request["day2"]);
                day3 = int.Parse(context.Request["day3"]);
                // The mail flags arrive as numbers here, not as "on" as in the add form.
                mail1 = int.Parse(context.Request["mail1"]);
                mail2 = int.Parse(context.Request["mail2"]);
                id = int.Parse(context.Request["id"]);

                // The stored types and states are reused, because this request only changes times
                // and mail flags.
                var shownstates = DB.ExecuteDataset("SELECT htblautomaticcloseticketstates.ticketstateid FROM htblautomaticclose INNER JOIN htblautomaticcloseticketstates \n                                                            ON htblautomaticclose.autocloseid = htblautomaticcloseticketstates.autocloseid WHERE htblautomaticclose.autocloseid = @p1", DB.NewDBParameter("@p1", id)).AsEnumerable().Select(x => x.Field<int>("ticketstateid").ToString()).ToArray();
                // Field<int> needs the id columns to be non-null integers.
                var showntypes = DB.ExecuteDataset("SELECT htblautomaticclosetickettypes.tickettypeid FROM htblautomaticclose INNER JOIN htblautomaticclosetickettypes \n                                                            ON htblautomaticclose.autocloseid = htblautomaticclosetickettypes.autocloseid WHERE htblautomaticclose.autocloseid = @p1", DB.NewDBParameter("@p1", id)).AsEnumerable().Select(x => x.Field<int>("tickettypeid").ToString()).ToArray();

                // If the recalculation throws, the update below is skipped and the rule keeps its
                // old values.
                AutoCloseCalculation(time1, time2, time3, day1, day2, day3, showntypes, shownstates);

                // Old mail flags are read before the update so only actual changes are logged. If
                // neither flag changed, one general entry is logged.
                bool nowmail1 = (bool)DB.ExecuteScalar("Select mail1 from htblautomaticclose where autocloseid = @p9", DB.NewDBParameter("@p9", id));
                bool nowmail2 = (bool)DB.ExecuteScalar("Select mail2 from htblautomaticclose where autocloseid = @p9", DB.NewDBParameter("@p9", id));

                DB.ExecuteNonQuery(@"UPDATE htblautomaticclose SET time1 = @p1, time2 = @p2,time3 = @p3, day1 = @p4, day2 = @p5, day3 = @p6, mail1 = @p7, mail2 = @p8, lastedited = GETDATE() WHERE autocloseid = @p9", DB.NewDBParameter("@p1", time1), DB.NewDBParameter("@p2", time2), DB.NewDBParameter("@p3", time3), DB.NewDBParameter("@p4", day1), DB.NewDBParameter("@p5", day2), DB.NewDBParameter("@p6", day3), DB.NewDBParameter("@p7", mail1), DB.NewDBParameter("@p8", mail2), DB.NewDBParameter("@p9", id));

                bool logged = false;
                // Example: a stored mail1 of true and a submitted 0 log true to false.
                if (Convert.ToBoolean(mail1) != nowmail1)
                {
                    LoggingController.InsertLogItem(ActionType.Update, "Altered 'Send mail' checkbox in Rules table. (Automatic ticket closing)", nowmail1, Convert.ToBoolean(mail1), User.Current(), "checkbox");
                    logged = true;
                }

                if (Convert.ToBoolean(mail2) != nowmail2)
                {
                    LoggingController.InsertLogItem(ActionType.Update, "Altered 'Send close pending mail' checkbox in Rules table. (Automatic ticket closing)", nowmail2, Convert.ToBoolean(mail2), User.Current(), "checkbox");
                    logged = true;
                }

                if (!logged)
                    LoggingController.InsertLogItem(ActionType.Update, "Altered an 'Automatic ticket closing' rule. (Automatic ticket closing)", User.Current());

                // The cache refresh comes after the update.
                AutomaticClosingRuleController.UpdateAutomaticClosingRule(id);

                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Replaces the ticket types and states of one closing rule. Stages are first recalculated
        /// with the rule's stored times, and the printed lists are returned in ReturnValues under
        /// states and types.
        /// </summary>
        private static void AlterAutocloseTypes()
        {
            int id;
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                // The lists are split inside the try and used as they are.
                string[] showntypes = context.Request["showntypes"].Split(',');
                string[] shownstates = context.Request["shownstates"].Split(',');

                // id must be numeric. The query below turns each stored day flag into 1 when it is
                // 1 and into 0 otherwise, NULL included.
                id = int.Parse(context.Request["id"]);

                // Day flags are normalised to 0 or 1 so they match what AutoCloseCalculation
                // expects.
                DataTable d = DB.ExecuteDataset(@"SELECT time1, time2, time3, CASE WHEN day1 = 1 THEN 1 ELSE 0 END AS d1, CASE WHEN day2 = 1 THEN 1 ELSE 0 END AS d2, CASE WHEN day3 = 1 THEN 1 ELSE 0 END AS d3
                                                    FROM htblautomaticclose WHERE autocloseid = @p1", DB.NewDBParameter("@p1", id));
                // Stages are recalculated with the new types and states before the old links are
                // replaced.
                AutoCloseCalculation((int)d.Rows[0]["time1"], (int)d.Rows[0]["time2"], (int)d.Rows[0]["time3"], (int)d.Rows[0]["d1"], (int)d.Rows[0]["d2"], (int)d.Rows[0]["d3"], showntypes, shownstates);

                DB.ExecuteNonQuery(@"DELETE FROM htblautomaticclosetickettypes WHERE autocloseid = @p1", DB.NewDBParameter("@p1", id));
                DB.ExecuteNonQuery(@"DELETE FROM htblautomaticcloseticketstates WHERE autocloseid = @p1", DB.NewDBParameter("@p1", id));

                foreach (string type in showntypes)
                {
                    DB.ExecuteNonQuery(@"INSERT htblautomaticclosetickettypes (autocloseid, tickettypeid) VALUES (@p1, @p2)", DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", type));
                }

                foreach (string state in shownstates)
                {
                    DB.ExecuteNonQuery(@"INSERT htblautomaticcloseticketstates (autocloseid, ticketstateid) VALUES (@p1, @p2)", DB.NewDBParameter("@p1", id), DB.NewDBParameter("@p2", state));
                }

                // lastedited is touched separately, because the rule row itself is otherwise
                // unchanged.
                DB.ExecuteNonQuery(@"UPDATE htblautomaticclose SET lastedited = GETDATE() WHERE autocloseid = @p1", DB.NewDBParameter("@p1", id));
                var automaticClosingRule = AutomaticClosingRuleController.UpdateAutomaticClosingRule(id);

                returnObject.ReturnValues["states"] = automaticClosingRule.PrintTicketStates();
                returnObject.ReturnValues["types"] = automaticClosingRule.PrintTicketTypes();

                LoggingController.InsertLogItem(ActionType.Update, "Altered 'Automatic ticket closing' rule. (Automatic ticket closing)", User.Current());

                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Deletes one closing rule, logs the name taken from the cache and then drops the rule's
        /// cache entry.
        /// </summary>
        private static void DeleteAutomaticclose()
        {
            var returnObject = new JsReturnObject();
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            try
            {

                int ruleid = int.Parse(context.Request["autocloseid"]);

                // The name is taken from the cache before the cache entry is removed below.
                string value = AutomaticClosingRuleController.GetCachedAutomaticClosingRule(ruleid).Name;

                DB.ExecuteNonQuery(@"DELETE FROM htblautomaticclose WHERE autocloseid = @p1", DB.NewDBParameter("@p1", ruleid));

                LoggingController.InsertLogItem(ActionType.Delete, "Deleted automatic ticket closing rule: '" + value + "'.(Automatic ticket closing)", User.Current());

                AutomaticClosingRuleController.DeleteAutomaticClosingRule(ruleid);

                UpdateController.Update(UpdateItem.HelpDeskConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Lists the ticket types still free for an automatic closing rule, given the chosen states
        /// in "stateid" and, when editing, the rule's own id in "origid". Rows go back as [id,
        /// encoded name, icon], ordered by name.
        /// </summary>
        private static void ACTypesNotInState()
        {
            string condition;

            JsReturnObject returnObject = new JsReturnObject();

            HttpContext context = HttpContext.Current;
            string origid;
            Page page = (Page)HttpContext.Current.Handler;
            string[] stateIds = context.Request["stateid"].Split(',');

            try
            {
                origid = context.Request["origid"] ?? "";

                condition = "";
                foreach (string stateid in stateIds)
                {
                    if (stateid != "")
                    {
                        if (condition != "")
                        {
                            condition += " OR ";
                        }

                        condition = condition + "htblautomaticcloseticketstates.ticketstateid = " + int.Parse(stateid);
                    }
                }

                if (condition != "")
                {
                    condition = " AND (" + condition + ")";
                }

                // For automatic closing, a type is unavailable once any other rule covers it for
                // one of the chosen states. With an empty state list the condition adds nothing,
                // so a type is blocked by any rule at all.
                DataTable data = DB.ExecuteDataset(@"SELECT tickettypeid, typename, icon FROM htbltickettypes
                                                        WHERE     (tickettypeid NOT IN
                                                        (SELECT     htblautomaticclosetickettypes.tickettypeid
                                                        FROM          htblautomaticclosetickettypes INNER JOIN
                                                                        htblautomaticclose ON htblautomaticclose.autocloseid = htblautomaticclosetickettypes.autocloseid
                                                                        INNER JOIN htblautomaticcloseticketstates ON htblautomaticcloseticketstates.autocloseid = htblautomaticclose.autocloseid
                                                        WHERE htblautomaticclosetickettypes.tickettypeid IS NOT NULL " + condition + (origid == "" ? "" : " AND htblautomaticclose.autocloseid <> @orig") + ")) ORDER BY typename", DB.NewDBParameter("@orig", origid));

                foreach (DataRow sid in data.Rows)
                {
                    // Type names are HTML-encoded here.
                    returnObject.AddedRows.Add(new string[] { sid["tickettypeid"].ToString(), HttpUtility.HtmlEncode(sid["typename"].ToString()), sid["icon"].ToString() });
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Lists the ticket states still open for an automatic closing rule. Rows go back as [id,
        /// encoded name, color], ordered by state name.
        /// </summary>
        private static void ACUnfilledStates()
        {
            JsReturnObject returnObject = new JsReturnObject();

            HttpContext context = HttpContext.Current;
            string origid;
            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                origid = context.Request["origid"] ?? "";

                // State 1 is never offered for automatic closing. This matches
                // AutoCloseCalculation, which always skips tickets in state 1. A state is listed
                // while some ticket type is still uncovered for it by other rules.
                DataTable data = DB.ExecuteDataset(@"SELECT DISTINCT htblticketstates.ticketstateid, htblticketstates.statename, htblticketstates.color
                                                        FROM htbltickettypes CROSS JOIN htblticketstates
                                                        WHERE htblticketstates.ticketstateid <> 1 AND ((CONVERT(nvarchar(255), htbltickettypes.tickettypeid) + '-' + CONVERT(nvarchar(255), htblticketstates.ticketstateid)) NOT IN
                                                        (SELECT     CONVERT(nvarchar(255), htbltickettypes_1.tickettypeid) + '-' + CONVERT(nvarchar(255), htblticketstates_1.ticketstateid) AS Expr1
                                                        FROM          htblticketstates AS htblticketstates_1 INNER JOIN
                                                                        htblautomaticcloseticketstates ON htblautomaticcloseticketstates.ticketstateid = htblticketstates_1.ticketstateid INNER JOIN
                                                                        htblautomaticclose ON htblautomaticcloseticketstates.autocloseid = htblautomaticclose.autocloseid RIGHT OUTER JOIN
                                                                        htblautomaticclosetickettypes LEFT OUTER JOIN
                                                                        htbltickettypes AS htbltickettypes_1 ON htblautomaticclosetickettypes.tickettypeid = htbltickettypes_1.tickettypeid ON 
                                                                        htblautomaticclose.autocloseid = htblautomaticclosetickettypes.autocloseid WHERE htblticketstates_1.ticketstateid IS NOT NULL
                                                        " + (origid == "" ? "" : " AND htblautomaticclose.autocloseid <> @orig") + "))\n                                                        ORDER BY htblticketstates.statename", DB.NewDBParameter("@orig", origid));

                foreach (DataRow sid in data.Rows)
                {
                    returnObject.AddedRows.Add(new string[] { sid["ticketstateid"].ToString(), HttpUtility.HtmlEncode(sid["statename"].ToString()), sid["color"].ToString() });
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Checks every open ticket matching the given types and states against the three
        /// escalation stages and writes the result into each ticket's autoclose column. Each time
        /// is in hours, or in days when its matching day flag is 1. A ticket's stage is measured
        /// from the date of its newest note.
        /// </summary>
        private static void AutoCloseCalculation(int time1, int time2, int time3, int day1, int day2, int day3, string[] tickettypes, string[] ticketstates)
        {
            // Converts day-based stages to hours so all three can be added into cumulative
            // offsets. For example, time1 = 2 with day1 = 1 becomes 48 hours, while time2 = 5 with
            // day2 = 0 stays 5 hours.
            time1 *= (day1 == 1) ? 24 : 1;
            time2 *= (day2 == 1) ? 24 : 1;
            time3 *= (day3 == 1) ? 24 : 1;

            string tickettypecondition;
            string ticketstatecondition;

            // The stages are cumulative, so the checks run from the longest total offset down.
            // With stages of 48, 5 and 24 hours, a ticket whose last note is older than 77 hours
            // gets 3, older than 53 gets 2, older than 48 gets 1, and otherwise 0. State 1 is
            // always excluded, and tickets with no notes never appear because of the inner join.
            string query = "SELECT ticketid, CASE WHEN GETDATE() > DATEADD(hour, " + (time3 + time2 + time1) + ", date) THEN 3 WHEN GETDATE() > DATEADD(hour, " + (time2 + time1) + ", date) THEN 2 WHEN GETDATE() > DATEADD(hour, " + time1 + ", date) THEN 1 ELSE 0 END AS autoclose\n                            FROM (SELECT htblticket.ticketid, max(htblnotes.date) AS date FROM htblticket inner join htblnotes on htblnotes.ticketid = htblticket.ticketid WHERE htblticket.ticketstateid <> 1";

            tickettypecondition = "";
            // Each id goes through int.Parse before it reaches the SQL text, so a non-numeric
            // entry throws before any query runs. The query is built by concatenation, so only
            // integers ever enter it.
            foreach (string type in tickettypes)
            {
                if (tickettypecondition != "")
                {
                    tickettypecondition += " OR ";
                }

                // Example: types ["3","5"] give "htblticket.tickettypeid = 3 OR
                // htblticket.tickettypeid = 5".
                tickettypecondition += "htblticket.tickettypeid = " + int.Parse(type);
            }

            // An empty type list adds "AND ()", which is invalid SQL, and the whole query fails.
            // Callers must pass at least one type and one state.
            query += " AND (" + tickettypecondition + ")";

            ticketstatecondition = "";
            foreach (string state in ticketstates)
            {
                if (ticketstatecondition != "")
                {
                    ticketstatecondition += " OR ";
                }

                // The states build the same kind of OR list against ticketstateid.
                ticketstatecondition += "ticketstateid = " + int.Parse(state);
            }

            query += " AND (" + ticketstatecondition + ")";

            // Stages are recomputed immediately when a rule is added or changed. Every matching
            // ticket is updated one row at a time, so this is proportional to the number of open
            // matching tickets.
            foreach (DataRow assignedAgains in DB.ExecuteDataset(query + " GROUP BY htblticket.ticketid) AS prechange").Rows)
            {
                // Each row's computed stage and ticketid are passed as parameters.
                DB.ExecuteNonQuery(@"UPDATE htblticket SET autoclose = @autoClose WHERE ticketid = @ticketid", DB.NewDBParameter("@autoClose", assignedAgains["autoclose"]), DB.NewDBParameter("@ticketid", assignedAgains["ticketid"]));
            }
        }

        /// <summary>
        /// Toggles the note history or enabled checkbox of one template, refreshes its cache entry
        /// and signals the template configuration item.
        /// </summary>
        private static void CHKtbltemplates()
        {
            HttpContext context = HttpContext.Current;
            JsReturnObject returnObject = new JsReturnObject();

            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                // A request with "addnotehistory" toggles that column. Otherwise it toggles
                // enabled.
                string value = (string)DB.ExecuteScalar(@"Select name from htblemailtemplates where templateid = @templateid", DB.NewDBParameter("@templateid", context.Request["templateid"]));

                if (context.Request["addnotehistory"] != null)
                {
                    // addnotehistory is parsed as an integer, so the client sends 0 or 1. This
                    // branch logs without old and new values.
                    DB.ExecuteNonQuery(@"UPDATE htblemailtemplates SET addnotehistory = @p1 WHERE templateid = @p2", DB.NewDBParameter("@p1", int.Parse(context.Request["addnotehistory"])), DB.NewDBParameter("@p2", context.Request["templateid"]));
                    LoggingController.InsertLogItem(ActionType.Update, "Altered 'Add note history' checkbox in Templates table, row '" + value + "'. (Outgoing e-mail templates)", User.Current());
                }
                else
                {
                    // The old enabled value is read first, for the log.
                    bool oldvalue = (bool)DB.ExecuteScalar(@"Select enabled from htblemailtemplates where templateid = @templateid", DB.NewDBParameter("@templateid", context.Request["templateid"]));

                    DB.ExecuteNonQuery(@"UPDATE htblemailtemplates SET enabled = @p1 WHERE templateid = @p2", DB.NewDBParameter("@p1", int.Parse(context.Request["enabled"])), DB.NewDBParameter("@p2", context.Request["templateid"]));
                    LoggingController.InsertLogItem(ActionType.Update, "Altered 'Enabled' checkbox in Templates table, row '" + value + "'. (Outgoing e-mail templates)", oldvalue, Convert.ToBoolean(int.Parse(context.Request["enabled"])), User.Current(), "checkbox");
                }

                // templateid must be numeric here, although the queries above passed it as a
                // string.
                EmailTemplateController.UpdateEmailTemplate(int.Parse(context.Request["templateid"]));
                UpdateController.Update(UpdateItem.OutgoingEmailTemplates);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Writes nothing to the response.
        /// </summary>
        private static void UpdateHelpDeskMailConfig()
        {
            // Clears every account's last-tried time so all accounts show as untested until the
            // service checks them again.
            DB.ExecuteNonQuery(@"UPDATE htblemailaccounts SET lasttried = NULL");
            UpdateController.Update(UpdateItem.HelpDeskMailConfig);
        }

        /// <summary>
        /// Sends one template attachment as a download. The download name comes from the stored
        /// file name, and the file itself is read from the help desk files folder under its uid.
        /// Any failure ends in a bare 404.
        /// </summary>
        private static void GetEmailTemplateAttachment()
        {
            var context = HttpContext.Current;

            try
            {
                object fileName;
                // fileuid is trimmed and used both as the lookup key and as the file name on disk.
                var fileuid = context.Request["fileuid"].Trim();
                int templateid = int.Parse(context.Request["templateid"]);

                try
                {
                    // The stored file name is used for the download name, and the uid is used when
                    // no row is found or the lookup fails.
                    fileName = DB.ExecuteScalar("SELECT TOP 1 htblemailtemplatesattachements.filename FROM htblfiles INNER JOIN\n                                            htblemailtemplatesattachements ON htblfiles.fileid = htblemailtemplatesattachements.fileid\n                                            WHERE (htblfiles.uid = @p2) AND (htblemailtemplatesattachements.templateid = @p1)", true,
                        DB.NewDBParameter("@p1", templateid), DB.NewDBParameter("@p2", fileuid));
                    if (fileName == null)
                    {
                        fileName = fileuid;
                    }
                }
                catch
                {
                    fileName = fileuid;
                }

                // The resolved path must stay inside the help desk files folder. The trailing
                // separator stops a sibling folder with a longer name from passing the prefix
                // check.
                string baseFolder = Path.GetFullPath(GARTATRO.Enums.FolderMethods.GetPath(LSFolder.HelpdeskFiles).TrimEnd('\\') + "\\");
                // Example: with base C:\files\, a uid of ..\other\a.txt resolves to
                // C:\other\a.txt, fails the prefix check and ends in a 404.
                string filePath = Path.GetFullPath(baseFolder + fileuid);

                if (!filePath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) || !File.Exists(filePath))
                {
                    throw new Exceptions.CustomException("file not found on fileserver...");
                }

                context.Response.Clear();
                // For Internet Explorer the file name is percent-encoded, while other browsers get
                // it raw.
                if (context.Request.Browser.Type.ToUpper().Contains("INTERNETEXPLORER") || context.Request.Browser.Type.ToUpper().Contains("IE"))
                {
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + Uri.EscapeDataString(fileName.ToString()) + "\"");
                }
                else
                {
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
                }
                context.Response.ContentType = "application/octet-stream";
                // TransmitFile sends the file from disk without loading it into a buffer first.
                context.Response.TransmitFile(filePath);
                context.Response.Flush();
            }
            catch
            {
                // Every failure, including the not-found message, ends here as a 404 with no body.
                context.Response.Clear();
                context.Response.StatusCode = 404;
                context.Response.End();
            }
        }

        /// <summary>
        /// Makes one account the default and logs its name.
        /// </summary>
        private static void ChangeDefaultAccount()
        {
            JsReturnObject returnObject = new JsReturnObject();
            HttpContext context = HttpContext.Current;

            int id;
            Page page = (Page)HttpContext.Current.Handler;

            try
            {
                id = int.Parse(context.Request["accountid"]);

                // Clearing all defaults before setting one keeps exactly one default account. An
                // unknown id leaves none.
                DB.ExecuteNonQuery(@"UPDATE htblemailaccounts SET [default] = 0");
                DB.ExecuteNonQuery(@"UPDATE htblemailaccounts SET [default] = 1 WHERE accountid = @accountid", DB.NewDBParameter("@accountid", id));

                // The name is read after the update, only for the log.
                string value = (string)DB.ExecuteScalar(@"SELECT displayname from htblemailaccounts WHERE accountid = @accountid", DB.NewDBParameter("@accountid", id));

                LoggingController.InsertLogItem(ActionType.Update, "Set default E-mail account to: '" + value + "'. (E-mail accounts)", User.Current());
                UpdateController.Update(UpdateItem.HelpDeskMailConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
            }

            page.Response.Write(returnObject.GetJson());
        }

        /// <summary>
        /// Renames a closing rule from its table cell, with the same name rules as
        /// AddAutomaticClose, except that the rule's own current name does not count as taken. On
        /// failure the response echoes originalvalue so the cell can revert.
        /// </summary>
        private static void TblAutomaticClose()
        {
            string newvalue;
            JsReturnObject returnObject = new JsReturnObject();
            HttpContext request = HttpContext.Current;

            Page page = (Page)HttpContext.Current.Handler;

            int autocloseid;
            string originalvalue;

            try
            {
                autocloseid = int.Parse(request.Request["autocloseid"]);
                originalvalue = request.Request["originalvalue"];
                newvalue = request.Request["value"];

                if (string.IsNullOrEmpty(newvalue))
                {
                    throw new Exceptions.CustomException("Name is required.");
                }

                if (newvalue.Length > 150)
                {
                    throw new Exceptions.CustomException("The automatic closing name is limited to 150 characters.");
                }

                if (DB.ExecuteDataset(@"SELECT autocloseid FROM htblautomaticclose WHERE name = @name AND autocloseid <> @autocloseid", DB.NewDBParameter("@name", newvalue), DB.NewDBParameter("@autocloseid", autocloseid)).Rows.Count > 0)
                {
                    throw new Exceptions.CustomException("Automatic closing name already in use.");
                }

                // The closing rule cache is refreshed after the rename so later reads show the new
                // name.
                DB.ExecuteNonQuery(@"UPDATE htblautomaticclose SET name = @name WHERE autocloseid = @autocloseid", DB.NewDBParameter("@name", newvalue), DB.NewDBParameter("@autocloseid", autocloseid));
                returnObject.AddedRows.Add(new string[] { newvalue });
                AutomaticClosingRuleController.UpdateAutomaticClosingRule(autocloseid);

                LoggingController.InsertLogItem(ActionType.Update, "Altered automatic closing name. (helpdesk E-mail settings)", originalvalue, newvalue, User.Current());
                // This handler signals HelpDeskMailConfig, while the other closing-rule handlers
                // signal HelpDeskConfig.
                UpdateController.Update(UpdateItem.HelpDeskMailConfig);
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(Exceptions.CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }

                returnObject.Error = true;
                returnObject.Emsg = ex.Message;
                returnObject.AddedRows.Add(new string[] { request.Request["originalvalue"] });
            }

            page.Response.Write(returnObject.GetJson());
        }

        #endregion events
    }
}
