/*
 * Checks the web core's rules in process, against a small database that the constructor rebuilds
 * before each test: signing in through WebUser with a stub credential check, the rights and agent
 * state read from the seeded rows, the website-access group list, the checksum and asset-id
 * helpers, and the licence the cache builds. The stub sits in the static WebUser.CredentialCheck.
 * The constructor must set it before any WebUser is made, and Dispose clears it. The shared
 * collection keeps these tests from running beside others that use the same database.
 */
using System;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Models;
using Xunit;

namespace Tests.Web
{
    /// <summary>The rules the web core carries: a user's rights and agent state, sign-in, and the licence.</summary>
    [Collection("Web DB")]
    public class CoreRulesTests : IDisposable
    {
        /// <summary>
        /// Stands in for the account check: only one password passes, every user is in the single
        /// group Helpdesk of the domain passed in, and no accounts are listed.
        /// </summary>
        private class Accounts : IWindowsCredentialCheck
        {
            public bool IsValid(string domain, string username, string password) => password == "right";
            public System.Collections.Generic.List<string> GetGroups(string domain, string username) =>
                new System.Collections.Generic.List<string> { domain + "\\Helpdesk" };
            public System.Collections.Generic.List<string> GetAccounts() => new System.Collections.Generic.List<string>();
        }

        public CoreRulesTests()
        {
            // xUnit makes a new instance per test, so each test starts from these tables. The
            // seeded user has role 2, which grants only permission 2 (EditReports), and an agent
            // row that is not active.
            WebDb.Fresh(
                "CREATE TABLE htblusers (userid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, username TEXT COLLATE NOCASE, userdomain TEXT COLLATE NOCASE, roleid INT, language INT)",
                "CREATE TABLE htblagents (agentid INTEGER PRIMARY KEY AUTOINCREMENT, userid INT, active BIT)",
                "CREATE TABLE tsysWebUsers (PageID INTEGER PRIMARY KEY AUTOINCREMENT, Username TEXT COLLATE NOCASE, DateFormat TEXT)",
                "CREATE TABLE tsysWebTabs (TabID INTEGER PRIMARY KEY AUTOINCREMENT, TabName TEXT, PageID INT, TemplateID INT, Sortorder INT, GlobalTabs BIT, Helpdesk BIT)",
                "CREATE TABLE tsysPermissions (PermissionID INTEGER PRIMARY KEY, Name TEXT)",
                "CREATE TABLE tsysRolePermissions (RoleID INT, PermissionID INT)",
                "CREATE TABLE tsysconfig (Licensekey TEXT, AgentsTrialMode INT, WebsiteAccess TEXT COLLATE NOCASE)",
                "INSERT INTO htblusers (name, username, userdomain, roleid, language) VALUES ('Ann', 'ann', 'LAB', 2, 1)",
                "INSERT INTO htblagents (userid, active) VALUES (1, 0)",
                "INSERT INTO tsysPermissions (PermissionID, Name) VALUES (1, 'EditConfiguration'), (2, 'EditReports')",
                "INSERT INTO tsysRolePermissions (RoleID, PermissionID) VALUES (1, 1), (2, 2)",
                "INSERT INTO tsysconfig (Licensekey, AgentsTrialMode) VALUES ('', 0)");
            WebUser.CredentialCheck = new Accounts();
        }

        /// <summary>
        /// Clears the static check so that no later test inherits this stub.
        /// </summary>
        public void Dispose() => WebUser.CredentialCheck = null;

        [Fact]
        public void RightsComeFromTheRoleAndAnInactiveAgentIsNoAgent()
        {
            // Domain and username differ in case from the seeded row. The NOCASE collation still
            // finds it, while the tsysWebUsers row keeps the text as typed.
            var user = new WebUser("lab", "ANN", "right");

            Assert.True(user.IsInRole(Permission.EditReports));
            Assert.False(user.IsInRole(Permission.EditConfiguration));
            Assert.False(user.IsAgent());
            Assert.Equal(1, DB.ExecuteScalar("SELECT COUNT(*) FROM tsysWebUsers WHERE Username = 'lab\\ANN' AND PageID = @id", DB.NewDBParameter("@id", user.PageID)));
            // Signing in also creates the user's web page row and its first tab, named Main page.
            Assert.Equal("Main page", DB.ExecuteScalar("SELECT TabName FROM tsysWebTabs WHERE PageID = @id", DB.NewDBParameter("@id", user.PageID)));
        }

        [Fact]
        public void SignInIsRefusedOnAWrongPasswordOrWithoutACheck()
        {
            Assert.Throws<CustomException>(() => new WebUser("LAB", "ann", "wrong"));
            WebUser.CredentialCheck = null;
            // With no check set, even the accepted password is refused.
            Assert.Throws<CustomException>(() => new WebUser("LAB", "ann", "right"));
        }

        [Fact]
        public void WebsiteAccessLetsInOnlyItsGroups()
        {
            var user = new WebUser("LAB", "ann", "right");
            user.CheckUserWebsiteAccess();

            // The first call passes while the column is still NULL. The stub puts the user in
            // LAB\Helpdesk, and this list matches it only through its second entry, so the
            // comparison ignores case and the space after the comma.
            DB.ExecuteNonQuery("UPDATE tsysconfig SET WebsiteAccess = 'LAB\\Admins, lab\\helpdesk'");
            user.CheckUserWebsiteAccess();

            DB.ExecuteNonQuery("UPDATE tsysconfig SET WebsiteAccess = 'LAB\\Admins'");
            Assert.Equal(WebUser.NoWebsiteAccess, Assert.Throws<CustomException>(() => user.CheckUserWebsiteAccess()).Message);
        }

        [Fact]
        public void ChecksumIsTheAssetChecksOwnAndAssetIdThePartAfterTheLastBackslash()
        {
            // The helper accepts this exact value for abc and rejects the value one higher as well
            // as null.
            Assert.True(General.ValidChecksum("653266", "abc"));
            Assert.False(General.ValidChecksum("653267", "abc"));
            Assert.False(General.ValidChecksum(null, "abc"));
            Assert.Equal("PC1", General.GetAssetID("DOMAIN\\PC1"));
            Assert.Equal("PC1", General.GetAssetID("PC1"));
        }

        [Fact]
        public void TheUnlicensedSiteHasNoAgents()
        {
            // Fills the cache entry from the seeded tsysconfig row, then reads it back by the same
            // key.
            CacheController.FillCache(new System.Collections.Generic.List<CacheItem> { CacheItem.License });
            var license = (License)CacheController.GetFromCache(CacheItem.License);

            Assert.Equal(LicenseEdition.AuditScript, license.Edition);
            Assert.False(license.AgentTrial);
            Assert.Equal(0, license.LicensedAgents);
        }
    }
}
