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

-- Help desk ticket content (issue 15): ticket types, states, priorities, sources, custom fields,
-- templates and their categories. Start-up caches the first eight.
ALTER TABLE htblsetup ADD COLUMN defaulttickettype INTEGER DEFAULT 1;
ALTER TABLE htblsetup ADD COLUMN defaultpriority INTEGER DEFAULT 2;
ALTER TABLE htblsetup ADD COLUMN defaultsourceid INTEGER DEFAULT 1;
CREATE TABLE htbltickettypes (tickettypeid INTEGER PRIMARY KEY, typename TEXT COLLATE NOCASE,
  icon TEXT COLLATE NOCASE, agentid INTEGER, notetype INTEGER, initialdescription INTEGER,
  ignoredefaultstate BIT DEFAULT 0, extraticketoptions INTEGER DEFAULT 0, timeworked BIT DEFAULT 0,
  addccusers BIT DEFAULT 0, initialpriority BIT DEFAULT 0, enabled BIT DEFAULT 1, replacementid INTEGER);
INSERT INTO htbltickettypes (tickettypeid, typename, icon, agentid, notetype, initialdescription)
  VALUES (1, 'Incident', 'incident.png', 0, 1, 0);
CREATE TABLE htblticketstates (ticketstateid INTEGER PRIMARY KEY, statename TEXT COLLATE NOCASE,
  color TEXT COLLATE NOCASE, description TEXT COLLATE NOCASE, trackaswork BIT DEFAULT 0,
  sortorder INTEGER, "default" BIT DEFAULT 0, clientreplies BIT DEFAULT 0, taskstate BIT DEFAULT 0,
  replacementid INTEGER);
INSERT INTO htblticketstates (ticketstateid, statename, color, description, sortorder, "default")
  VALUES (1, 'Closed', '#808080', 'The ticket is closed.', 1, 0),
  (2, 'Open', '#2a9d2a', 'The ticket is open.', 2, 1);
CREATE TABLE htblpriorities (priority INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE,
  color TEXT COLLATE NOCASE, sortorder INTEGER);
INSERT INTO htblpriorities (priority, name, color, sortorder)
  VALUES (1, 'Low', '#7fbf7f', 1), (2, 'Medium', '#e0c040', 2), (3, 'High', '#e05050', 3);
CREATE TABLE htblsource (sourceid INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE,
  icon TEXT COLLATE NOCASE, description TEXT COLLATE NOCASE);
INSERT INTO htblsource (sourceid, name, icon, description) VALUES (1, 'Email', 'email.png', 'Tickets sent by e-mail.');
CREATE TABLE htblcustomfields (fieldid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE,
  type INTEGER, labeltext TEXT COLLATE NOCASE, editable BIT DEFAULT 1, showinoverview BIT DEFAULT 0,
  showinsummary BIT DEFAULT 1);
CREATE TABLE htblcustomfieldvalues (fieldvalueid INTEGER PRIMARY KEY AUTOINCREMENT, fieldid INTEGER,
  value TEXT COLLATE NOCASE, color TEXT COLLATE NOCASE, color2 TEXT COLLATE NOCASE);
CREATE TABLE tsysCustomFieldTypes (typeid INTEGER PRIMARY KEY, typename TEXT COLLATE NOCASE);
INSERT INTO tsysCustomFieldTypes (typeid, typename)
  VALUES (1, 'Textbox'), (4, 'Combobox'), (5, 'Listbox'), (10, 'Combobox with colors'), (12, 'Radio buttons');
CREATE TABLE htbltickettypecustomfield (tickettypecustomfieldid INTEGER PRIMARY KEY AUTOINCREMENT,
  tickettypeid INTEGER, fieldid INTEGER, orderindex INTEGER, agentonly BIT DEFAULT 0,
  requiredoncreation BIT DEFAULT 0, requiredonclosing BIT DEFAULT 0, linked BIT DEFAULT 0,
  collapsed BIT DEFAULT 0);
CREATE TABLE htbltemplatecategories (categoryid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE);
INSERT INTO htbltemplatecategories (name) VALUES ('General');
CREATE TABLE htbltemplates (templateid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE,
  text TEXT COLLATE NOCASE, categoryid INTEGER);
-- What their additions and deletions look up, link or move. Tables of other areas only when
-- missing, with the columns these jobs use.
CREATE TABLE htbltickettypeteams (tickettypeid INTEGER, teamid INTEGER);
INSERT INTO htbltickettypeteams (tickettypeid, teamid) VALUES (1, 1);
CREATE TABLE htblcustomfieldvaluelinks (linkid INTEGER PRIMARY KEY AUTOINCREMENT, fieldid INTEGER,
  fieldvalueid INTEGER, sortorder INTEGER, parentfieldid INTEGER);
CREATE TABLE IF NOT EXISTS htblticket (ticketid INTEGER PRIMARY KEY AUTOINCREMENT, tickettypeid INTEGER,
  ticketstateid INTEGER, priority INTEGER, sourceid INTEGER);
CREATE TABLE IF NOT EXISTS htblhistory (historyid INTEGER PRIMARY KEY AUTOINCREMENT, ticketid INTEGER,
  typeid INTEGER, tickettypeid INTEGER, priority INTEGER);
CREATE TABLE IF NOT EXISTS htblticketcustomfield (ticketid INTEGER, fieldid INTEGER, value TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS htblticketteam (ticketid INTEGER, teamid INTEGER);
CREATE TABLE IF NOT EXISTS htblsla (slaid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS htblslatickettypes (slaid INTEGER, tickettypeid INTEGER);
CREATE TABLE IF NOT EXISTS htblslapriorities (slaid INTEGER, priority INTEGER);
CREATE TABLE IF NOT EXISTS htblslasource (slaid INTEGER, sourceid INTEGER);
CREATE TABLE IF NOT EXISTS htblcustomticketfilteritems (filterid INTEGER, type INTEGER, itemid INTEGER);
CREATE TABLE IF NOT EXISTS htblassignexclusions (agentid INTEGER, typeid INTEGER, type INTEGER);
CREATE TABLE IF NOT EXISTS htblspecialrules (ruleid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS htblspecialrulesactions (actionid INTEGER PRIMARY KEY AUTOINCREMENT, ruleid INTEGER,
  type INTEGER, typeid INTEGER);
CREATE TABLE IF NOT EXISTS htblautomaticclosetickettypes (autocloseid INTEGER, tickettypeid INTEGER);
CREATE TABLE IF NOT EXISTS htblautomaticcloseticketstates (autocloseid INTEGER, ticketstateid INTEGER);
CREATE TABLE IF NOT EXISTS htblemailtemplatestickettypes (templateid INTEGER, tickettypeid INTEGER);
CREATE TABLE IF NOT EXISTS htblemailtemplatesticketstates (templateid INTEGER, ticketstateid INTEGER);
CREATE TABLE IF NOT EXISTS htblemailtemplatespriorities (templateid INTEGER, priority INTEGER);

-- Help desk e-mail (issue 13): mailboxes and their aliases, e-mail settings and filters, e-mail
-- templates with their attachments, dispatching rules, automatic closing rules.
ALTER TABLE htblsetup ADD COLUMN firstrun BIT DEFAULT 0;
ALTER TABLE htblsetup ADD COLUMN emailtickets BIT DEFAULT 0;
ALTER TABLE htblsetup ADD COLUMN disablenoteemails BIT DEFAULT 0;
ALTER TABLE htblemailsetup ADD COLUMN rejectunknownid INTEGER DEFAULT 0;
ALTER TABLE htblemailsetup ADD COLUMN addnewclient INTEGER DEFAULT 1;
ALTER TABLE htblemailsetup ADD COLUMN timeout INTEGER DEFAULT 30;
ALTER TABLE htblemailsetup ADD COLUMN emailprefix TEXT COLLATE NOCASE DEFAULT 'HD';
ALTER TABLE htblemailsetup ADD COLUMN accepteddomains TEXT COLLATE NOCASE DEFAULT '';
ALTER TABLE htblemailsetup ADD COLUMN cannotaddclient BIT DEFAULT 0;
ALTER TABLE htblemailsetup ADD COLUMN cannotaddclienttext TEXT COLLATE NOCASE DEFAULT '';
ALTER TABLE htblemailsetup ADD COLUMN footer TEXT COLLATE NOCASE DEFAULT '';
ALTER TABLE tsysASServers ADD COLUMN mailserver BIT DEFAULT 0;
CREATE TABLE htblemailaccounts (accountid INTEGER PRIMARY KEY AUTOINCREMENT, address TEXT COLLATE NOCASE,
  displayname TEXT COLLATE NOCASE, "default" BIT DEFAULT 0, noincoming BIT DEFAULT 0, nooutgoing BIT DEFAULT 0,
  incomingmailserver TEXT COLLATE NOCASE, serverport INTEGER, protocol INTEGER, sslincoming INTEGER,
  authenticationincoming BIT, usernameincoming TEXT COLLATE NOCASE, passwordincoming TEXT COLLATE NOCASE,
  PasswordKeyHash INTEGER, inboxfolders TEXT COLLATE NOCASE, archivefolder TEXT COLLATE NOCASE,
  trashfolder TEXT COLLATE NOCASE, SMTPserver TEXT COLLATE NOCASE, SMTPport INTEGER, protocoloutgoing INTEGER,
  ssloutgoing INTEGER, authenticationoutgoing BIT, usernameoutgoing TEXT COLLATE NOCASE,
  passwordoutgoing TEXT COLLATE NOCASE, lasttried DATETIME, lastchanged DATETIME, errorincoming INTEGER DEFAULT 0,
  erroroutgoing INTEGER DEFAULT 0);
CREATE TABLE htblemailaccountaliases (accountid INTEGER, displayname TEXT COLLATE NOCASE, email TEXT COLLATE NOCASE);
CREATE TABLE htblemailfilters (filterid INTEGER PRIMARY KEY AUTOINCREMENT, type INTEGER, filter TEXT COLLATE NOCASE);
CREATE TABLE htblemailtemplates (templateid INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE, subject TEXT COLLATE NOCASE,
  text TEXT COLLATE NOCASE, outgoing BIT DEFAULT 1, replytype INTEGER, addnotehistory BIT DEFAULT 0, enabled BIT DEFAULT 1);
CREATE TABLE IF NOT EXISTS htblemailtemplatestickettypes (templateid INTEGER, tickettypeid INTEGER);
CREATE TABLE IF NOT EXISTS htblemailtemplatesticketstates (templateid INTEGER, ticketstateid INTEGER);
CREATE TABLE IF NOT EXISTS htblemailtemplatespriorities (templateid INTEGER, priority INTEGER);
CREATE TABLE htblfiles (fileid INTEGER PRIMARY KEY AUTOINCREMENT, uid TEXT COLLATE NOCASE);
CREATE TABLE htblemailtemplatesattachements (templateid INTEGER, fileid INTEGER, filename TEXT COLLATE NOCASE,
  contentid TEXT COLLATE NOCASE);
-- Issue 15's block may already hold htblspecialrules with its name only.
DROP TABLE IF EXISTS htblspecialrules;
CREATE TABLE htblspecialrules (ruleid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE,
  description TEXT COLLATE NOCASE, sortorder INTEGER, stopdispatching BIT DEFAULT 0, enabled BIT DEFAULT 1);
CREATE TABLE htblspecialrulesconditions (ruleid INTEGER, type INTEGER, condition INTEGER, text TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS htblspecialrulesactions (actionid INTEGER PRIMARY KEY AUTOINCREMENT, ruleid INTEGER,
  type INTEGER, typeid INTEGER);
CREATE TABLE htblspecialrulestasks (ruletaskid INTEGER PRIMARY KEY AUTOINCREMENT, ruleid INTEGER, typeid INTEGER,
  minutesdelay INTEGER, minutesrequired INTEGER, title TEXT COLLATE NOCASE, description TEXT COLLATE NOCASE,
  allday BIT, showtoteam BIT);
CREATE TABLE htblspecialrulestaskagents (ruletaskid INTEGER, agentid INTEGER, editallowed BIT);
CREATE TABLE htblspecialrulestaskteams (ruletaskid INTEGER, teamid INTEGER, editallowed BIT);
CREATE TABLE htblautomaticclose (autocloseid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE,
  time1 INTEGER, time2 INTEGER, time3 INTEGER, day1 BIT, day2 BIT, day3 BIT, mail1 BIT, mail2 BIT,
  message1 TEXT COLLATE NOCASE, message2 TEXT COLLATE NOCASE, lastedited DATETIME);
CREATE TABLE IF NOT EXISTS htblautomaticclosetickettypes (autocloseid INTEGER, tickettypeid INTEGER);
CREATE TABLE IF NOT EXISTS htblautomaticcloseticketstates (autocloseid INTEGER, ticketstateid INTEGER);
CREATE TABLE IF NOT EXISTS htblticket (ticketid INTEGER PRIMARY KEY AUTOINCREMENT, tickettypeid INTEGER,
  ticketstateid INTEGER, priority INTEGER, sourceid INTEGER, autoclose INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS htblnotes (noteid INTEGER PRIMARY KEY AUTOINCREMENT, ticketid INTEGER, date DATETIME);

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
-- Each item's texts in the other languages (HdConfigActions), the knowledge base's articles and category names.
CREATE TABLE IF NOT EXISTS htblknowledgebase (kbid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE,
  message TEXT COLLATE NOCASE, altered DATETIME, alteredby INTEGER);
ALTER TABLE htblknowledgebasecategories ADD COLUMN name TEXT COLLATE NOCASE;
CREATE TABLE htbltickettypesLang (tickettypeid INTEGER, language INTEGER, typename TEXT COLLATE NOCASE);
CREATE TABLE htblticketstatesLang (ticketstateid INTEGER, language INTEGER, statename TEXT COLLATE NOCASE);
CREATE TABLE htblprioritiesLang (priority INTEGER, language INTEGER, name TEXT COLLATE NOCASE);
CREATE TABLE htblcustomfieldsLang (fieldid INTEGER, language INTEGER, name TEXT COLLATE NOCASE, labeltext TEXT COLLATE NOCASE);
CREATE TABLE htblscheduletypesLang (typeid INTEGER, language INTEGER, name TEXT COLLATE NOCASE);
CREATE TABLE htblspecialrulesLang (ruleid INTEGER, language INTEGER, name TEXT COLLATE NOCASE);
CREATE TABLE htblteamsLang (teamid INTEGER, language INTEGER, teamname TEXT COLLATE NOCASE);
CREATE TABLE htblknowledgebasecategoriesLang (categoryid INTEGER, language INTEGER, name TEXT COLLATE NOCASE);
CREATE TABLE htbltemplatesLang (templateid INTEGER, language INTEGER, name TEXT COLLATE NOCASE, text TEXT COLLATE NOCASE);
CREATE TABLE htblknowledgebaseLang (kbid INTEGER, language INTEGER, name TEXT COLLATE NOCASE, message TEXT COLLATE NOCASE);
CREATE TABLE htblemailaccountsLang (accountid INTEGER, language INTEGER, displayname TEXT COLLATE NOCASE);
CREATE TABLE htblemailtemplatesLang (templateid INTEGER, language INTEGER, name TEXT COLLATE NOCASE,
  subject TEXT COLLATE NOCASE, text TEXT COLLATE NOCASE);
CREATE TABLE htblnewsLang (newsid INTEGER, language INTEGER, description TEXT COLLATE NOCASE, text TEXT COLLATE NOCASE);
CREATE TABLE htblreportsLang (reportid INTEGER, language INTEGER, title TEXT COLLATE NOCASE);
CREATE TABLE htblshortcutsLang (keyid INTEGER, language INTEGER, effect TEXT COLLATE NOCASE);
CREATE TABLE htblsourceLang (sourceid INTEGER, language INTEGER, name TEXT COLLATE NOCASE, description TEXT COLLATE NOCASE);
CREATE TABLE htblautomaticcloseLang (autocloseid INTEGER, language INTEGER, message1 TEXT COLLATE NOCASE,
  message2 TEXT COLLATE NOCASE);
-- The configuration log that every configuration change writes (LoggingController.InsertLogItem).
CREATE TABLE IF NOT EXISTS tblConfigLog (actionid INTEGER, description TEXT COLLATE NOCASE,
  oldvalue TEXT COLLATE NOCASE, newvalue TEXT COLLATE NOCASE, userid INTEGER, date DATETIME,
  displayname TEXT COLLATE NOCASE);
-- Help desk users, teams and web users (issue 14): team names and colours, user roles and their
-- members, and the columns the users' and agents' jobs read and write.
ALTER TABLE htblteams ADD COLUMN teamname TEXT COLLATE NOCASE;
ALTER TABLE htblteams ADD COLUMN color TEXT COLLATE NOCASE;
UPDATE htblteams SET teamname = team;
ALTER TABLE tsysRoles ADD COLUMN name TEXT COLLATE NOCASE;
UPDATE tsysRoles SET name = Rolename;
CREATE TABLE tsysRoleMembers (MemberID INTEGER PRIMARY KEY AUTOINCREMENT, RoleID INTEGER, Member TEXT COLLATE NOCASE);
ALTER TABLE htblusers ADD COLUMN department TEXT COLLATE NOCASE;
ALTER TABLE htblusers ADD COLUMN info TEXT COLLATE NOCASE;
ALTER TABLE htblticket ADD COLUMN fromuserid INTEGER;
ALTER TABLE htblticket ADD COLUMN agentid INTEGER;
ALTER TABLE htblhistory ADD COLUMN userid INTEGER;
CREATE TABLE htblemailverification (userid INTEGER, email TEXT COLLATE NOCASE);
CREATE TABLE tsysuseractions (Action TEXT COLLATE NOCASE, Description TEXT COLLATE NOCASE UNIQUE,
  Icon TEXT COLLATE NOCASE, Sortorder INTEGER, Advanced BIT DEFAULT 0, Confirmation BIT DEFAULT 0, Enabled BIT DEFAULT 1);
CREATE TABLE tsysadmins (ID INTEGER PRIMARY KEY AUTOINCREMENT, Domain TEXT COLLATE NOCASE, AdminName TEXT COLLATE NOCASE);
CREATE TABLE tsysWebRoles (AuthID INTEGER PRIMARY KEY AUTOINCREMENT, AuthName TEXT COLLATE NOCASE, AuthMembers TEXT COLLATE NOCASE);
ALTER TABLE tsysconfig ADD COLUMN adminlogin BIT DEFAULT 1;
CREATE TABLE TsysCustomLayout (loginlogo TEXT COLLATE NOCASE DEFAULT '', loginheaderheight INTEGER DEFAULT 40,
  loginheaderimg TEXT COLLATE NOCASE DEFAULT '', loginheadercolor TEXT COLLATE NOCASE DEFAULT '#ffffff',
  loginfootertext TEXT COLLATE NOCASE DEFAULT '', loginfootertextcolor TEXT COLLATE NOCASE DEFAULT '#000000',
  loginfooterheight INTEGER DEFAULT 40, loginfooterimg TEXT COLLATE NOCASE DEFAULT '',
  loginfootercolor TEXT COLLATE NOCASE DEFAULT '#ffffff', loginmessage TEXT COLLATE NOCASE DEFAULT '',
  loginmessagecolor TEXT COLLATE NOCASE DEFAULT '#000000', loginmessageposition INTEGER DEFAULT 1,
  showloginmessage BIT DEFAULT 0, showloginheader BIT DEFAULT 0, showloginfooter BIT DEFAULT 0);
INSERT INTO TsysCustomLayout DEFAULT VALUES;
-- Help desk setup (issue 14): SLAs with their targets, schedule types and events, shortcuts.
ALTER TABLE htblsla ADD COLUMN initial DATETIME;
ALTER TABLE htblsla ADD COLUMN resolved DATETIME;
ALTER TABLE htblsla ADD COLUMN sortorder INTEGER;
ALTER TABLE htblsla ADD COLUMN hours INTEGER DEFAULT 0;
ALTER TABLE htblsla ADD COLUMN enabled BIT DEFAULT 1;
CREATE TABLE htblslausers (slaid INTEGER, userid INTEGER);
CREATE TABLE htblslacompanies (slaid INTEGER, company TEXT COLLATE NOCASE);
CREATE TABLE htblsladepartments (slaid INTEGER, department TEXT COLLATE NOCASE);
CREATE TABLE htblscheduletypes (typeid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE,
  color TEXT COLLATE NOCASE, agentavailable BIT DEFAULT 1, "default" BIT DEFAULT 0);
INSERT INTO htblscheduletypes (name, color, agentavailable, "default") VALUES ('Appointment', '#4a90d9', 0, 1);
CREATE TABLE htblschedule (scheduleid INTEGER PRIMARY KEY AUTOINCREMENT, typeid INTEGER, title TEXT COLLATE NOCASE,
  ticketid INTEGER);
CREATE TABLE htblscheduleagents (scheduleid INTEGER, agentid INTEGER);
CREATE TABLE htblshortcuts (keyid INTEGER PRIMARY KEY AUTOINCREMENT, code INTEGER, "key" TEXT COLLATE NOCASE,
  effect TEXT COLLATE NOCASE);
ALTER TABLE htblhistory ADD COLUMN userid2 INTEGER;
ALTER TABLE htblhistory ADD COLUMN userid3 INTEGER;
ALTER TABLE htblhistory ADD COLUMN agentid INTEGER;
ALTER TABLE htblhistory ADD COLUMN agentid2 INTEGER;
ALTER TABLE htblnotes ADD COLUMN userid INTEGER;
ALTER TABLE tblADusers ADD COLUMN Name TEXT COLLATE NOCASE;
ALTER TABLE tblADusers ADD COLUMN Department TEXT COLLATE NOCASE;
