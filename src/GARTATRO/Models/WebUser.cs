using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using GARTATRO.Enums;
using GARTATRO.Exceptions;

namespace GARTATRO.Models
{
    /// <summary>Checks a Windows sign-in (domain, user, password); the site's sign-in service fills it in.</summary>
    public interface IWindowsCredentialCheck
    {
        bool IsValid(string domain, string username, string password);

        /// <summary>The Windows groups of an account.</summary>
        List<string> GetGroups(string domain, string username);

        /// <summary>Every account of the directory (DOMAIN\user), as the sign-in check knows them.</summary>
        List<string> GetAccounts();
    }

    /// <summary>
    /// A web console user: its account, its helpdesk user and agent rows, its dashboard page
    /// (tsysWebUsers) and the permissions of its role, as SetUserData reads them.
    /// </summary>
    public class WebUser
    {
        /// <summary>Set by the sign-in service; with none set, no explicit sign-in succeeds.</summary>
        public static IWindowsCredentialCheck CredentialCheck { get; set; }

        /// <summary>The refusal of a sign-in whose Windows credentials don't check out.</summary>
        public const string BadCredentials = "Unknown user name or bad password.";

        private HashSet<Permission> _rights = new HashSet<Permission>();

        public int UserID { get; set; }
        public string UserName { get; set; }
        public string UserDomain { get; set; }
        public string Displayname { get; set; }
        public bool IsAuthenticated { get; private set; }
        public Language Lang { get; set; } = Language.Eng;
        public int AgentID { get; set; }
        public bool Inactive { get; set; }
        public int RoleID { get; set; }
        public int PageID { get; set; }
        public string TicketsSort { get; set; }
        public string DateFormat { get; set; } = "M/d/yyyy";
        public string DateTimeFormat => DateFormat + " HH:mm";
        /// <summary>This installation's id, as its setup stored it (Tracker's key, value "Inno Setup CodeFile: AssetState"); empty when none.</summary>
        public string AssetState => Controllers.RegistryController.Read32BitStringFromRegistry(Microsoft.Win32.RegistryHive.LocalMachine,
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Ralvorix_is1", "Inno Setup CodeFile: AssetState") ?? "";
        public Hashtable SessionObjects { get; } = new Hashtable { { "firstrun", "" } };
        public JsHelpdeskCache Cache { get; }
        /// <summary>The account's Windows groups (DOMAIN\Group), as the sign-in check gives them.</summary>
        public List<string> WindowsGroups { get; private set; } = new List<string>();

        /// <summary>The user of the current request: its Windows identity, or '..\Unauthenticated'.</summary>
        public WebUser()
        {
            Cache = new JsHelpdeskCache(this);
            var identity = HttpContext.Current?.User?.Identity;
            if (identity != null && identity.IsAuthenticated && identity.Name.Contains("\\"))
            {
                SetAccount(identity.Name.Split('\\')[0], identity.Name.Split('\\')[1], true);
            }
            else
            {
                SetAccount("..", "Unauthenticated", false);
            }
        }

        /// <summary>An explicit sign-in; the Windows credentials are checked first.</summary>
        public WebUser(string domain, string username, string password)
        {
            Cache = new JsHelpdeskCache(this);
            if (CredentialCheck == null || !CredentialCheck.IsValid(domain, username, password))
            {
                throw new CustomException(BadCredentials);
            }
            // The built-in admin signs in only while tsysconfig.adminlogin allows it.
            if (domain == ".." && string.Equals(username, "Unauthenticated", StringComparison.OrdinalIgnoreCase)
                && !Convert.ToBoolean(DB.ExecuteScalar("SELECT TOP 1 adminlogin FROM tsysconfig")))
            {
                throw new CustomException(BadCredentials);
            }
            WindowsGroups = CredentialCheck.GetGroups(domain, username);
            SetAccount(domain, username, true);
        }

        /// <summary>A fixed account (the API's), with no user rows.</summary>
        public WebUser(string username)
        {
            Cache = new JsHelpdeskCache(this);
            UserDomain = ".";
            UserName = username;
            Displayname = username;
        }

        private void SetAccount(string domain, string username, bool authenticated)
        {
            UserDomain = domain;
            UserName = username;
            Displayname = username;
            IsAuthenticated = authenticated;
            SetUserData();
        }

        /// <summary>(Re)reads the user's rows: helpdesk user, agent, dashboard page and role permissions.</summary>
        public void SetUserData()
        {
            using (DataTable user = DB.ExecuteDataset("SELECT userid, name, roleid, language FROM htblusers WHERE username = @username AND userdomain = @userdomain",
                DB.NewDBParameter("@username", UserName), DB.NewDBParameter("@userdomain", UserDomain)))
            {
                if (user.Rows.Count > 0)
                {
                    UserID = Utils.FixDbNull<int>(user.Rows[0]["userid"]);
                    Displayname = Utils.FixDbNull<string>(user.Rows[0]["name"]) ?? UserName;
                    RoleID = Utils.FixDbNull<int>(user.Rows[0]["roleid"]);
                    if (user.Rows[0]["language"] != DBNull.Value)
                        Lang = (Language)Convert.ToInt32(user.Rows[0]["language"]);
                }
            }

            using (DataTable agent = DB.ExecuteDataset("SELECT agentid, active FROM htblagents WHERE userid = @userid", DB.NewDBParameter("@userid", UserID)))
            {
                AgentID = agent.Rows.Count > 0 ? Utils.FixDbNull<int>(agent.Rows[0]["agentid"]) : 0;
                Inactive = agent.Rows.Count > 0 && !Convert.ToBoolean(agent.Rows[0]["active"]);
            }

            string webUserName = UserDomain + "\\" + UserName;
            using (DataTable page = DB.ExecuteDataset("SELECT PageID, DateFormat FROM tsysWebUsers WHERE Username = @username", DB.NewDBParameter("@username", webUserName)))
            {
                if (page.Rows.Count > 0)
                {
                    PageID = Utils.FixDbNull<int>(page.Rows[0]["PageID"]);
                    DateFormat = Utils.FixDbNull<string>(page.Rows[0]["DateFormat"]) ?? DateFormat;
                }
                else
                {
                    int pageId;
                    DB.ExecuteInsert("INSERT INTO tsysWebUsers (Username, DateFormat) VALUES (@username, @dateformat)", out pageId,
                        DB.NewDBParameter("@username", webUserName), DB.NewDBParameter("@dateformat", DateFormat));
                    PageID = pageId;
                    // A new page starts with its own main tab.
                    DB.ExecuteNonQuery("INSERT INTO tsysWebTabs (TabName, PageID, TemplateID, Sortorder, GlobalTabs, Helpdesk) VALUES (@name, @pageid, 2, 1, 0, 0)",
                        DB.NewDBParameter("@name", "Main page"), DB.NewDBParameter("@pageid", pageId));
                }
            }

            // The rights are swapped in whole: the session's refresh thread rereads them while requests check them.
            // A session that has not signed in has none, though its user (..\Unauthenticated) is the built-in admin's.
            var granted = new HashSet<Permission>();
            using (DataTable rights = DB.ExecuteDataset("SELECT tsysPermissions.Name FROM tsysPermissions INNER JOIN tsysRolePermissions ON tsysRolePermissions.PermissionID = tsysPermissions.PermissionID WHERE tsysRolePermissions.RoleID = @roleid",
                DB.NewDBParameter("@roleid", IsAuthenticated ? RoleID : 0)))
            {
                foreach (DataRow right in rights.Rows)
                {
                    Permission permission;
                    if (Enum.TryParse(Utils.FixDbNull<string>(right["Name"]), true, out permission))
                        granted.Add(permission);
                }
            }
            _rights = granted;
        }

        /// <summary>
        /// Gives a dashboard page a help desk tab (tsysWebTabs.Helpdesk) when it has none: the page
        /// pageid, or with -1 the page of the help desk user userid.
        /// </summary>
        public static void SetHelpdeskTab(int pageid, int userid)
        {
            if (pageid == -1)
            {
                object page = DB.ExecuteScalar("SELECT tsysWebUsers.PageID FROM tsysWebUsers INNER JOIN htblusers ON tsysWebUsers.Username = htblusers.userdomain + '\\' + htblusers.username WHERE htblusers.userid = @userid",
                    DB.NewDBParameter("@userid", userid));
                if (page == null || page == DBNull.Value)
                    return;
                pageid = Convert.ToInt32(page);
            }
            if (DB.ExecuteDataset("SELECT TabID FROM tsysWebTabs WHERE PageID = @pageid AND Helpdesk = 1", DB.NewDBParameter("@pageid", pageid)).Rows.Count > 0)
                return;
            object sortorder = DB.ExecuteScalar("SELECT MAX(Sortorder) FROM tsysWebTabs WHERE PageID = @pageid", DB.NewDBParameter("@pageid", pageid));
            DB.ExecuteNonQuery("INSERT INTO tsysWebTabs (TabName, PageID, TemplateID, Sortorder, GlobalTabs, Helpdesk) VALUES (@name, @pageid, 2, @sortorder, 0, 1)",
                DB.NewDBParameter("@name", "Helpdesk"), DB.NewDBParameter("@pageid", pageid),
                DB.NewDBParameter("@sortorder", sortorder == null || sortorder == DBNull.Value ? 1 : Convert.ToInt32(sortorder) + 1));
        }

        /// <summary>An agent is a user with an active agent row.</summary>
        public bool IsAgent()
        {
            return AgentID > 0 && !Inactive;
        }

        public bool IsInRole(Permission permission)
        {
            return _rights.Contains(permission);
        }

        /// <summary>
        /// tsysConfig.WebsiteAccess holds the comma list of Windows groups allowed to use the site: empty
        /// lets every signed-in user in, otherwise a user in none of them is refused.
        /// </summary>
        public void CheckUserWebsiteAccess()
        {
            string access = Utils.FixDbNull<string>(DB.ExecuteScalar("SELECT TOP 1 WebsiteAccess FROM tsysConfig"));
            if (string.IsNullOrWhiteSpace(access))
                return;
            foreach (string group in access.Split(','))
            {
                if (WindowsGroups.Exists(g => string.Equals(g, group.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return;
            }
            throw new CustomException(NoWebsiteAccess);
        }

        /// <summary>The refusal of a user outside the groups of tsysConfig.WebsiteAccess.</summary>
        public const string NoWebsiteAccess = "You do not have access to this website.";

        /// <summary>Sends a user without the permission back to the home page.</summary>
        public void CheckRoleRedirect(Permission permission)
        {
            if (!IsInRole(permission))
            {
                HttpContext.Current.Response.Redirect(General.PathPrefix() + "default.aspx", true);
            }
        }
    }
}
