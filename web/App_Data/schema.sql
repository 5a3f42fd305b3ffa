-- The web console's database (SQL Server Compact's stand-in: SQLite). start-web.sh creates it
-- from this file when it is missing. Only what start-up, session start, sign-in and the dashboard
-- read and write.

-- Settings: one row. No licence key; the agent trial is off.
CREATE TABLE tsysconfig (
  Licensekey TEXT COLLATE NOCASE DEFAULT '', AgentsTrialMode INTEGER DEFAULT 0, showbanner BIT DEFAULT 0,
  banner TEXT COLLATE NOCASE DEFAULT '', showrolechanges BIT DEFAULT 0, LanguageUpdate INTEGER DEFAULT 0,
  rebuildTicketIndex BIT DEFAULT 0, rebuildKBIndex BIT DEFAULT 0, ForceHttps BIT DEFAULT 0, WebsiteAccess TEXT COLLATE NOCASE,
  schemaversion TEXT COLLATE NOCASE);
INSERT INTO tsysconfig (Licensekey, schemaversion) VALUES ('', '5.0');

CREATE TABLE tsysDBObjects (DBobjName TEXT COLLATE NOCASE PRIMARY KEY, query TEXT COLLATE NOCASE);
CREATE TABLE tsysUpdateItems (Item TEXT COLLATE NOCASE PRIMARY KEY, Changed DATETIME);
CREATE TABLE tsysASServers (Servername TEXT COLLATE NOCASE PRIMARY KEY);

CREATE TABLE tblAssets (AssetID INTEGER PRIMARY KEY AUTOINCREMENT, Assettype INTEGER,
  AssetUnique TEXT COLLATE NOCASE, AssetName TEXT COLLATE NOCASE);
CREATE TABLE tblAssetCustom (AssetID INTEGER PRIMARY KEY, State INTEGER, Lastchanged DATETIME);
CREATE TABLE tblADusers (Username TEXT COLLATE NOCASE, Userdomain TEXT COLLATE NOCASE,
  Displayname TEXT COLLATE NOCASE, email TEXT COLLATE NOCASE, UPN TEXT COLLATE NOCASE,
  Description TEXT COLLATE NOCASE, Street TEXT COLLATE NOCASE, City TEXT COLLATE NOCASE,
  Zip TEXT COLLATE NOCASE, Country TEXT COLLATE NOCASE, Telephone TEXT COLLATE NOCASE,
  Mobile TEXT COLLATE NOCASE, Fax TEXT COLLATE NOCASE, Company TEXT COLLATE NOCASE);

-- Roles and their rights: role 1 is the administrators', with every right.
CREATE TABLE tsysRoles (Roleid INTEGER PRIMARY KEY, Rolename TEXT COLLATE NOCASE);
INSERT INTO tsysRoles VALUES (1, 'Administrator');
CREATE TABLE tsysPermissions (PermissionID INTEGER PRIMARY KEY, Name TEXT COLLATE NOCASE);
INSERT INTO tsysPermissions (Name) VALUES ('AccessAllTickets'), ('AccessAssetManagement'),
  ('AccessUptimeInformation'), ('AddComments'), ('AddDocs'), ('AdminTab'), ('AlterClient'),
  ('AlterSubscribers'), ('Change_Users'), ('Deployment'), ('EditConfiguration'), ('EditData'),
  ('EditReports'), ('PerformTicketActions'), ('Rescan'), ('Sysadmin'), ('Tab'), ('ViewLicenseKeys'),
  ('WakeOnLan');
CREATE TABLE tsysRolePermissions (RoleID INTEGER, PermissionID INTEGER);
INSERT INTO tsysRolePermissions SELECT 1, PermissionID FROM tsysPermissions;

-- Dashboard pages, tabs and widgets. Page 1 is the one a session has before it signs in.
CREATE TABLE tsysWebUsers (PageID INTEGER PRIMARY KEY AUTOINCREMENT, Username TEXT COLLATE NOCASE,
  DateFormat TEXT COLLATE NOCASE);
INSERT INTO tsysWebUsers (PageID, Username, DateFormat) VALUES (1, '..\Unauthenticated', 'M/d/yyyy');
CREATE TABLE tsysWebTabs (TabID INTEGER PRIMARY KEY AUTOINCREMENT, TabName TEXT COLLATE NOCASE,
  PageID INTEGER, TemplateID INTEGER, Sortorder INTEGER, GlobalTabs BIT DEFAULT 0, Helpdesk BIT DEFAULT 0);
INSERT INTO tsysWebTabs (TabName, PageID, TemplateID, Sortorder) VALUES ('Main page', 1, 2, 1);
CREATE TABLE tsysWebTabControls (TabControlID INTEGER PRIMARY KEY AUTOINCREMENT, TabID INTEGER,
  ControlID INTEGER, RowID INTEGER, ColumnID INTEGER, State INTEGER);
CREATE TABLE tsysWebControls (ControlID INTEGER PRIMARY KEY, ControlName TEXT COLLATE NOCASE,
  Path TEXT COLLATE NOCASE, Icon TEXT COLLATE NOCASE, CanEdit BIT DEFAULT 0, Preload BIT DEFAULT 0);

-- Help desk: users, agents, teams and the settings that start-up and session start read.
CREATE TABLE htblusers (userid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE,
  username TEXT COLLATE NOCASE, userdomain TEXT COLLATE NOCASE, roleid INTEGER, language INTEGER,
  email TEXT COLLATE NOCASE, img TEXT COLLATE NOCASE, upn TEXT COLLATE NOCASE,
  description TEXT COLLATE NOCASE, address TEXT COLLATE NOCASE, telephone TEXT COLLATE NOCASE,
  mobile TEXT COLLATE NOCASE, fax TEXT COLLATE NOCASE, company TEXT COLLATE NOCASE,
  ticketssort TEXT COLLATE NOCASE);
CREATE TABLE htblagents (agentid INTEGER PRIMARY KEY AUTOINCREMENT, userid INTEGER, active BIT DEFAULT 1);
CREATE TABLE htblteams (teamid INTEGER PRIMARY KEY AUTOINCREMENT, team TEXT COLLATE NOCASE);
INSERT INTO htblteams (team) VALUES ('Helpdesk');
CREATE TABLE htblagentteam (agentid INTEGER, teamid INTEGER, webroleid INTEGER);
CREATE TABLE htblagentconfig (agentid INTEGER PRIMARY KEY, emailonassigned BIT, emailonagentupdate BIT,
  emailonclientupdate BIT, emailonstatechange BIT, emailonmyupdate BIT, emailoncreation BIT);
CREATE TABLE htblticketssummary (userid INTEGER PRIMARY KEY, customtime BIT, standardtime INTEGER,
  time1 DATETIME, time2 DATETIME, endtoday BIT, agents TEXT COLLATE NOCASE, sort INTEGER,
  "order" INTEGER, amount INTEGER);
CREATE TABLE htblsavedcustomfilters (userid INTEGER, filterdata TEXT COLLATE NOCASE, sortorder INTEGER,
  amount INTEGER);
CREATE TABLE htblknowledgebasecategories (categoryid INTEGER PRIMARY KEY AUTOINCREMENT, useraccess BIT DEFAULT 1);
CREATE TABLE htblknowledgebasecategoriesteams (categoryid INTEGER, teamid INTEGER, access BIT);
CREATE TABLE htbllook (lookid INTEGER PRIMARY KEY);
INSERT INTO htbllook (lookid) VALUES (1);
CREATE TABLE htblsetup (disablehelpdesk BIT DEFAULT 0);
INSERT INTO htblsetup (disablehelpdesk) VALUES (0);
CREATE TABLE htblemailsetup (footertype INTEGER DEFAULT 1);
INSERT INTO htblemailsetup (footertype) VALUES (1);
CREATE TABLE htblbusinesshours (mon DATETIME, mon2 DATETIME, tue DATETIME, tue2 DATETIME,
  wed DATETIME, wed2 DATETIME, thu DATETIME, thu2 DATETIME, fri DATETIME, fri2 DATETIME,
  sat DATETIME, sat2 DATETIME, sun DATETIME, sun2 DATETIME, monnot BIT, tuenot BIT, wednot BIT,
  thunot BIT, frinot BIT, satnot BIT, sunnot BIT);
INSERT INTO htblbusinesshours VALUES ('1900-01-01 08:00:00', '1900-01-01 17:00:00',
  '1900-01-01 08:00:00', '1900-01-01 17:00:00', '1900-01-01 08:00:00', '1900-01-01 17:00:00',
  '1900-01-01 08:00:00', '1900-01-01 17:00:00', '1900-01-01 08:00:00', '1900-01-01 17:00:00',
  '1900-01-01 00:00:00', '1900-01-01 00:00:00', '1900-01-01 00:00:00', '1900-01-01 00:00:00',
  0, 0, 0, 0, 0, 1, 1);

-- Help desk configuration (issue 16): languages, main page news and reports.
CREATE TABLE htbllanguages (languageid INTEGER PRIMARY KEY, code TEXT COLLATE NOCASE, name TEXT COLLATE NOCASE,
  enabled BIT DEFAULT 0, isdefault BIT DEFAULT 0);
INSERT INTO htbllanguages VALUES (1, 'en', 'English', 1, 1), (2, 'nl', 'Nederlands', 0, 0),
  (3, 'de', 'Deutsch', 0, 0), (4, 'fr', 'Français', 0, 0), (5, 'es', 'Español', 0, 0);
CREATE TABLE htblnews (newsid INTEGER PRIMARY KEY AUTOINCREMENT, type INTEGER, description TEXT COLLATE NOCASE,
  text TEXT COLLATE NOCASE, enabled BIT DEFAULT 1, sort INTEGER);
CREATE TABLE htblreports (reportid INTEGER PRIMARY KEY AUTOINCREMENT, title TEXT COLLATE NOCASE,
  query TEXT COLLATE NOCASE);
-- The help desk's look (its text fields and background choice), agent licence keys, custom widgets.
ALTER TABLE htbllook ADD COLUMN name TEXT COLLATE NOCASE DEFAULT 'Helpdesk';
ALTER TABLE htbllook ADD COLUMN colorbg TEXT COLLATE NOCASE DEFAULT '#ffffff';
ALTER TABLE htbllook ADD COLUMN colorgradient1 TEXT COLLATE NOCASE DEFAULT '#ffffff';
ALTER TABLE htbllook ADD COLUMN colorgradient2 TEXT COLLATE NOCASE DEFAULT '#e5e5e5';
ALTER TABLE htbllook ADD COLUMN colortext TEXT COLLATE NOCASE DEFAULT '#000000';
ALTER TABLE htbllook ADD COLUMN font TEXT COLLATE NOCASE DEFAULT 'Segoe UI';
ALTER TABLE htbllook ADD COLUMN selectedtabcolor TEXT COLLATE NOCASE DEFAULT '#ffffff';
ALTER TABLE htbllook ADD COLUMN selectedtabtext TEXT COLLATE NOCASE DEFAULT '#000000';
ALTER TABLE htbllook ADD COLUMN tabcolor TEXT COLLATE NOCASE DEFAULT '#e5e5e5';
ALTER TABLE htbllook ADD COLUMN tabtext TEXT COLLATE NOCASE DEFAULT '#000000';
ALTER TABLE htbllook ADD COLUMN singlebg BIT DEFAULT 0;
CREATE TABLE htblagentlicenses (licenseid INTEGER PRIMARY KEY AUTOINCREMENT, "key" TEXT COLLATE NOCASE);
ALTER TABLE tsysWebControls ADD COLUMN Isdefault BIT DEFAULT 0;
ALTER TABLE tsysWebControls ADD COLUMN NoHelpdesk BIT DEFAULT 0;
INSERT INTO tsysWebControls (ControlID, ControlName, Path, Icon) VALUES
  (40, 'Tickets solved', '/configuration/Widgets/TicketSolvedWidget.aspx', '/WidgetsCustom/images/widget.png');
CREATE TABLE IF NOT EXISTS tblConfigLog (actionid INTEGER, description TEXT COLLATE NOCASE,
  oldvalue TEXT COLLATE NOCASE, newvalue TEXT COLLATE NOCASE, userid INTEGER, date DATETIME,
  displayname TEXT COLLATE NOCASE);
