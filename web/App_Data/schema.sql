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
-- The built-in admin (its session is ..\Unauthenticated): the administrator that needs no licence.
INSERT INTO htblusers (name, username, userdomain, roleid) VALUES ('Unauthenticated', 'Unauthenticated', '..', 1);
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

-- Reports: the viewer, its grid and the report editor. A report is a tsysreports row; its query (and
-- that of each web50 object the code runs by name) is the tsysDBObjects row of that name.
ALTER TABLE tblAssets ADD COLUMN IPAddress TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN Lastseen DATETIME;
ALTER TABLE tblAssets ADD COLUMN Lasttried DATETIME;
CREATE TABLE tsysAssetTypes (AssetType INTEGER PRIMARY KEY, AssetTypename TEXT COLLATE NOCASE,
  AssetTypeIcon10 TEXT COLLATE NOCASE);
CREATE TABLE tsysreports (Reportquery TEXT COLLATE NOCASE PRIMARY KEY, Reporttitle TEXT COLLATE NOCASE,
  Total INTEGER, Created DATETIME, CreatedBy TEXT COLLATE NOCASE, LastChanged DATETIME,
  ChangedBy TEXT COLLATE NOCASE);
INSERT INTO tsysDBObjects (DBobjName, query) VALUES
  ('web50GetReportTitle', 'SELECT Reporttitle AS reporttitle FROM tsysreports WHERE Reportquery = @p1'),
  ('Web50getdevicebytype', 'Select Top 1000000 tblassets.AssetID,tblassets.AssetName,tsysassettypes.AssetTypename,tsysassettypes.AssetTypeIcon10 As icon, tblassets.IPAddress,tblassets.Lastseen, tblassets.Lasttried From tblassets Inner Join tblassetcustom On tblassets.AssetID = tblassetcustom.AssetID Inner Join tsysassettypes On tsysassettypes.AssetType = tblassets.Assettype Where tblassetcustom.State = 1 And tblassets.Assettype = @devicetype');

-- Deployment: packages, their steps and conditions, schedules, configurations, package shares.
-- Tables other areas may also use are made only when missing. SQL Server's foreign keys, which
-- the code relies on (a package or schedule in use is refused; steps, conditions and asset links
-- go with their owner), are triggers here.
ALTER TABLE tsysconfig ADD COLUMN DeploymentRunMode INTEGER DEFAULT -1;
ALTER TABLE tsysconfig ADD COLUMN DefaultPackageShare TEXT COLLATE NOCASE;
ALTER TABLE tsysconfig ADD COLUMN DefaultShareUsername TEXT COLLATE NOCASE;
ALTER TABLE tsysconfig ADD COLUMN DefaultSharePassword TEXT COLLATE NOCASE;
ALTER TABLE tsysconfig ADD COLUMN DefaultShareKeyHash INTEGER;
CREATE TABLE IF NOT EXISTS tblConfigLog (LogID INTEGER PRIMARY KEY AUTOINCREMENT, actionid INTEGER,
  description TEXT COLLATE NOCASE, oldvalue TEXT COLLATE NOCASE, newvalue TEXT COLLATE NOCASE,
  userid INTEGER, date DATETIME, displayname TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysAssetTypes (AssetType INTEGER PRIMARY KEY, AssetTypeIcon10 TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tblAssetGroups (AssetGroupID INTEGER PRIMARY KEY AUTOINCREMENT, AssetGroup TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysReports (Reportquery TEXT COLLATE NOCASE PRIMARY KEY, Reporttitle TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysOS (OSCode TEXT COLLATE NOCASE, OSName TEXT COLLATE NOCASE, SortOrder INTEGER);
CREATE TABLE IF NOT EXISTS tblSoftwareUni (SoftID INTEGER PRIMARY KEY AUTOINCREMENT, SoftwareName TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tblSoftware (SoftID INTEGER, SoftwareVersion TEXT COLLATE NOCASE, MSI BIT DEFAULT 0);
CREATE TABLE IF NOT EXISTS tsysIPLocations (LocationID INTEGER PRIMARY KEY AUTOINCREMENT, StartIP TEXT COLLATE NOCASE,
  EndIP TEXT COLLATE NOCASE, IPLocation TEXT COLLATE NOCASE, Realstart TEXT COLLATE NOCASE, Realend TEXT COLLATE NOCASE,
  PackageShare TEXT COLLATE NOCASE, ShareUsername TEXT COLLATE NOCASE, SharePassword TEXT COLLATE NOCASE,
  ShareKeyHash INTEGER);
CREATE TABLE IF NOT EXISTS tsysAlertSchedule (ScheduleID INTEGER);
CREATE TABLE tsysPackages (PackageID INTEGER PRIMARY KEY AUTOINCREMENT, PackageName TEXT COLLATE NOCASE,
  Description TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, Timeout INTEGER DEFAULT 0, Rescan BIT DEFAULT 0,
  ShutdownOption INTEGER DEFAULT 0, ShutdownTime INTEGER DEFAULT 0, RunMode INTEGER DEFAULT -1,
  Createdby TEXT COLLATE NOCASE, Changedby TEXT COLLATE NOCASE, Lastchanged DATETIME);
CREATE TABLE tsysPackageStepTypes (StepType INTEGER PRIMARY KEY, StepTypeName TEXT COLLATE NOCASE);
INSERT INTO tsysPackageStepTypes VALUES (1, 'Install'), (2, 'Command'), (3, 'Kill process'), (4, 'Script'),
  (5, 'Condition'), (6, 'MSI uninstall');
CREATE TABLE tsysPackageSteps (PackageStepID INTEGER PRIMARY KEY AUTOINCREMENT, PackageID INTEGER,
  StepNr INTEGER, StepName TEXT COLLATE NOCASE, StepType INTEGER, Path TEXT COLLATE NOCASE,
  Commandline TEXT COLLATE NOCASE, Parameters TEXT COLLATE NOCASE, MSIParameters TEXT COLLATE NOCASE,
  Exitcodes TEXT COLLATE NOCASE, OnFailure INTEGER, OnSuccess INTEGER, MSIName TEXT COLLATE NOCASE,
  MSIVersion TEXT COLLATE NOCASE, EditMode BIT DEFAULT 0);
CREATE TABLE tsysPackageStepConditionTypes (ConditionTypeID INTEGER PRIMARY KEY, TypeName TEXT COLLATE NOCASE);
INSERT INTO tsysPackageStepConditionTypes VALUES (1, 'Registry');
CREATE TABLE tsysPackageStepConditionNames (ConditionNameID INTEGER PRIMARY KEY AUTOINCREMENT,
  ConditionName TEXT COLLATE NOCASE);
CREATE TABLE tsysPackageStepConditionLinks (ConditionNameID INTEGER, ConditionTypeID INTEGER);
CREATE TABLE tsysPackageStepConditions (ConditionID INTEGER PRIMARY KEY AUTOINCREMENT, PackageStepID INTEGER,
  ConditionTypeID INTEGER, ConditionNameID INTEGER, SpecificationOne TEXT COLLATE NOCASE,
  SpecificationTwo TEXT COLLATE NOCASE, Value TEXT COLLATE NOCASE);
CREATE TABLE tsysPackageLogs (Servername TEXT COLLATE NOCASE);
CREATE TABLE tsysSchedule (ScheduleID INTEGER PRIMARY KEY AUTOINCREMENT, ScheduleName TEXT COLLATE NOCASE,
  StartTime DATETIME, MonthDays INTEGER DEFAULT 0, WeekDays TINYINT DEFAULT 0, Interval BIGINT DEFAULT 0,
  ExecutionMode TEXT COLLATE NOCASE);
CREATE TABLE tsysPackageSchedule (PackageScheduleID INTEGER PRIMARY KEY AUTOINCREMENT, PackageID INTEGER,
  ScheduleID INTEGER, AssetGroupID INTEGER, Reportquery TEXT COLLATE NOCASE, ReportParams TEXT COLLATE NOCASE,
  Filters TEXT COLLATE NOCASE, LinkType INTEGER, Enabled BIT DEFAULT 1, Visible BIT DEFAULT 1,
  CreationDate DATETIME, Creator TEXT COLLATE NOCASE, Executor TEXT COLLATE NOCASE, Modifier TEXT COLLATE NOCASE,
  ModificationDate DATETIME, WOL BIT DEFAULT 0, WOLTime INTEGER, DeployAfterScan BIT DEFAULT 0,
  RetryDate DATETIME, RetryTime INTEGER DEFAULT 0, RunMode INTEGER, RunNow BIT DEFAULT 0, HasChanged BIT DEFAULT 0);
CREATE TABLE tsysPackageScheduleAsset (ScheduleID INTEGER, AssetID INTEGER);
CREATE TABLE tsysPackageExecution (PackageScheduleID INTEGER, ScanServer TEXT COLLATE NOCASE, LastRun DATETIME);
CREATE TRIGGER tsysPackagesInUse BEFORE DELETE ON tsysPackages
  WHEN EXISTS (SELECT 1 FROM tsysPackageSchedule WHERE PackageID = OLD.PackageID)
  BEGIN SELECT RAISE(ABORT, 'FOREIGN KEY constraint failed: tsysPackageSchedule.PackageID'); END;
CREATE TRIGGER tsysPackagesSteps AFTER DELETE ON tsysPackages
  BEGIN DELETE FROM tsysPackageSteps WHERE PackageID = OLD.PackageID; END;
CREATE TRIGGER tsysPackageStepsConditions AFTER DELETE ON tsysPackageSteps
  BEGIN DELETE FROM tsysPackageStepConditions WHERE PackageStepID = OLD.PackageStepID; END;
CREATE TRIGGER tsysScheduleInUse BEFORE DELETE ON tsysSchedule
  WHEN EXISTS (SELECT 1 FROM tsysPackageSchedule WHERE ScheduleID = OLD.ScheduleID)
  BEGIN SELECT RAISE(ABORT, 'FOREIGN KEY constraint failed: tsysPackageSchedule.ScheduleID'); END;
CREATE TRIGGER tsysPackageScheduleAssets AFTER DELETE ON tsysPackageSchedule
  BEGIN DELETE FROM tsysPackageScheduleAsset WHERE ScheduleID = OLD.PackageScheduleID;
  DELETE FROM tsysPackageExecution WHERE PackageScheduleID = OLD.PackageScheduleID; END;


-- Help desk ticket content: ticket types, states, priorities, sources, custom fields,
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
CREATE TABLE IF NOT EXISTS htblticketcustomfield (ticketid INTEGER, fieldid INTEGER, value TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS htblsla (slaid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS htblslatickettypes (slaid INTEGER, tickettypeid INTEGER);
CREATE TABLE IF NOT EXISTS htblslapriorities (slaid INTEGER, priority INTEGER);
CREATE TABLE IF NOT EXISTS htblslasource (slaid INTEGER, sourceid INTEGER);
CREATE TABLE IF NOT EXISTS htblcustomticketfilteritems (filterid INTEGER, type INTEGER, itemid INTEGER);
CREATE TABLE IF NOT EXISTS htblassignexclusions (agentid INTEGER, typeid INTEGER, type INTEGER);

-- Help desk e-mail: mailboxes and their aliases, e-mail settings and filters, e-mail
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
-- htblspecialrules may already stand above with its name only.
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

-- Help desk configuration: languages, main page news and reports.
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

-- Help desk tickets: tickets with their notes, history, subscribers, teams and users,
-- the help desk shortcuts and the first-run flag. A deleted ticket takes its rows along.
ALTER TABLE tsysconfig ADD COLUMN Firstrun BIT DEFAULT 0;
-- htblticket and htblnotes come from the help desk e-mail block above (created if not there yet).
ALTER TABLE htblticket ADD COLUMN subject TEXT COLLATE NOCASE;
ALTER TABLE htblticket ADD COLUMN fromuserid INTEGER;
ALTER TABLE htblticket ADD COLUMN agentid INTEGER;
ALTER TABLE htblticket ADD COLUMN date DATETIME;
ALTER TABLE htblticket ADD COLUMN userid_lastnote INTEGER;
ALTER TABLE htblnotes ADD COLUMN userid INTEGER;
ALTER TABLE htblnotes ADD COLUMN note TEXT COLLATE NOCASE;
ALTER TABLE htblnotes ADD COLUMN timeworked INTEGER;
ALTER TABLE htblnotes ADD COLUMN timeworkeduserid INTEGER;
ALTER TABLE htblnotes ADD COLUMN timeworkeddate DATETIME;
CREATE TABLE IF NOT EXISTS htblhistory (histid INTEGER PRIMARY KEY AUTOINCREMENT, ticketid INTEGER, typeid INTEGER,
  date DATETIME, agentid INTEGER, agentid2 INTEGER, userid INTEGER, userid2 INTEGER, userid3 INTEGER,
  noteid INTEGER, status INTEGER, type INTEGER, action TEXT COLLATE NOCASE, tickettypeid INTEGER,
  priority INTEGER, luceneadded BIT DEFAULT 0);
CREATE TABLE htblticketsubscribers (subscriberid INTEGER PRIMARY KEY AUTOINCREMENT, ticketid INTEGER,
  agentid INTEGER, type INTEGER);
CREATE TABLE htblticketuserrelation (ticketid INTEGER, userid INTEGER);
CREATE TABLE IF NOT EXISTS htblticketteam (ticketid INTEGER, teamid INTEGER);
CREATE TABLE htblshortcuts (keyid INTEGER PRIMARY KEY AUTOINCREMENT, code INTEGER, key TEXT COLLATE NOCASE,
  effect TEXT COLLATE NOCASE);
CREATE TRIGGER htblticket_delete AFTER DELETE ON htblticket BEGIN
  DELETE FROM htblnotes WHERE ticketid = OLD.ticketid;
  DELETE FROM htblhistory WHERE ticketid = OLD.ticketid;
  DELETE FROM htblticketsubscribers WHERE ticketid = OLD.ticketid;
  DELETE FROM htblticketuserrelation WHERE ticketid = OLD.ticketid;
  DELETE FROM htblticketteam WHERE ticketid = OLD.ticketid;
END;

-- Help desk users, teams and web users: team names and colours, user roles and their
-- members, and the columns the users' and agents' jobs read and write.
ALTER TABLE htblteams ADD COLUMN teamname TEXT COLLATE NOCASE;
ALTER TABLE htblteams ADD COLUMN color TEXT COLLATE NOCASE;
UPDATE htblteams SET teamname = team;
ALTER TABLE tsysRoles ADD COLUMN name TEXT COLLATE NOCASE;
UPDATE tsysRoles SET name = Rolename;
CREATE TABLE tsysRoleMembers (MemberID INTEGER PRIMARY KEY AUTOINCREMENT, RoleID INTEGER, Member TEXT COLLATE NOCASE);
ALTER TABLE htblusers ADD COLUMN department TEXT COLLATE NOCASE;
ALTER TABLE htblusers ADD COLUMN info TEXT COLLATE NOCASE;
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
-- Help desk setup: SLAs with their targets, schedule types and events.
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
ALTER TABLE tblADusers ADD COLUMN Name TEXT COLLATE NOCASE;
ALTER TABLE tblADusers ADD COLUMN Department TEXT COLLATE NOCASE;
-- Deadlines, exclusions from automatic assignment (the ticket content block's placeholder lacks its key), relations
-- shown to users (their types, tsysAssetRelationTypes, are the assets'), settings, and what making an agent and moving a user's data touch.
CREATE TABLE htbldeadlines (deadlineid INTEGER PRIMARY KEY AUTOINCREMENT, image TEXT COLLATE NOCASE, time INTEGER,
  description TEXT COLLATE NOCASE);
DROP TABLE IF EXISTS htblassignexclusions;
CREATE TABLE htblassignexclusions (assignexclusionid INTEGER PRIMARY KEY AUTOINCREMENT, type INTEGER, typeid INTEGER,
  agentid INTEGER);
CREATE TABLE htblshownclientrelations (RelationTypeID INTEGER);
ALTER TABLE htblsetup ADD COLUMN ticketshover INTEGER DEFAULT 0;
ALTER TABLE htblsetup ADD COLUMN attfolderpass TEXT COLLATE NOCASE;
ALTER TABLE htblsetup ADD COLUMN attfolderkeyhash TEXT COLLATE NOCASE;
ALTER TABLE htblemailsetup ADD COLUMN interfacelinks BIT DEFAULT 0;
ALTER TABLE htblemailsetup ADD COLUMN interfacelinkhostname TEXT COLLATE NOCASE DEFAULT '';
ALTER TABLE htblemailsetup ADD COLUMN allowkblinks BIT DEFAULT 0;
CREATE TABLE IF NOT EXISTS htblcustomticketfilters (filterid INTEGER PRIMARY KEY AUTOINCREMENT, title TEXT COLLATE NOCASE,
  userid INTEGER, assigned BIT DEFAULT 0, unassigned BIT DEFAULT 0, slaovertime BIT DEFAULT 0, related BIT DEFAULT 0);
CREATE TABLE IF NOT EXISTS htbloldticketdata (ticketid INTEGER, userid INTEGER);
ALTER TABLE htblusers ADD COLUMN nameLock BIT DEFAULT 0;
ALTER TABLE htblusers ADD COLUMN emailLock BIT DEFAULT 0;
ALTER TABLE htblusers ADD COLUMN descriptionLock BIT DEFAULT 0;
ALTER TABLE htblusers ADD COLUMN addressLock BIT DEFAULT 0;
ALTER TABLE htblusers ADD COLUMN telephoneLock BIT DEFAULT 0;
ALTER TABLE htblusers ADD COLUMN mobileLock BIT DEFAULT 0;
ALTER TABLE htblusers ADD COLUMN faxLock BIT DEFAULT 0;
ALTER TABLE htblusers ADD COLUMN companyLock BIT DEFAULT 0;
ALTER TABLE htblusers ADD COLUMN departmentLock BIT DEFAULT 0;
-- A deleted user takes its agent along, and a deleted agent its team rows and settings, as the code
-- deletes only the user's row (or, making an agent a user again, only the agent's).
CREATE TRIGGER htblusers_delete AFTER DELETE ON htblusers BEGIN
  DELETE FROM htblagents WHERE userid = OLD.userid;
END;
CREATE TRIGGER htblagents_delete AFTER DELETE ON htblagents BEGIN
  DELETE FROM htblagentteam WHERE agentid = OLD.agentid;
  DELETE FROM htblagentconfig WHERE agentid = OLD.agentid;
END;

-- Scanning configuration: the scanning servers' settings (database server page), the update
-- check, the scanning methods page's filters and domain controllers, and the scanning targets of every
-- kind with their weekly schedules (Day1 is Monday; the times keep only their time of day).
ALTER TABLE tsysconfig ADD COLUMN UpdateCheck BIT DEFAULT 1;
ALTER TABLE tsysconfig ADD COLUMN UseFileEncryption BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN DELHIST BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN REFRADCOMP BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN REFRADUSERS BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN RMADUSER BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN RMDIUSER BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN MAKEACTIVE BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN DELCOMP BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN NACOMP BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN RMADCOMP BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN NAADCOMP BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN RMDICOMP BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN NADICOMP BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN EVwarning BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN EVinfo BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN EVsuccess BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN EVfailure BIT DEFAULT 1;
ALTER TABLE tsysASServers ADD COLUMN enableProxy BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN enableProxyAuth BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN enableWarrantyScanning BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN renamedComputerDetection BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN DoFallbackScanning BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN DELHISTDAYS INTEGER DEFAULT 60;
ALTER TABLE tsysASServers ADD COLUMN DELEVENTDAYS INTEGER DEFAULT 60;
ALTER TABLE tsysASServers ADD COLUMN DELSYSLOGDAYS INTEGER DEFAULT 30;
ALTER TABLE tsysASServers ADD COLUMN DELLOGONINFO INTEGER DEFAULT 240;
ALTER TABLE tsysASServers ADD COLUMN DELDEPLOYMENTLOGDAYS INTEGER DEFAULT 60;
ALTER TABLE tsysASServers ADD COLUMN DELCOMPDAYS INTEGER DEFAULT 180;
ALTER TABLE tsysASServers ADD COLUMN NACOMPDAYS INTEGER DEFAULT 180;
ALTER TABLE tsysASServers ADD COLUMN DELUptimeDays INTEGER DEFAULT 60;
ALTER TABLE tsysASServers ADD COLUMN delconfigurationlogdays INTEGER DEFAULT 60;
ALTER TABLE tsysASServers ADD COLUMN delloginlogdays INTEGER DEFAULT 60;
ALTER TABLE tsysASServers ADD COLUMN delPerformanceCounterDays INTEGER DEFAULT 60;
ALTER TABLE tsysASServers ADD COLUMN ScanHistoryDays INTEGER DEFAULT -1;
ALTER TABLE tsysASServers ADD COLUMN Listenport INTEGER DEFAULT 9524;
ALTER TABLE tsysASServers ADD COLUMN ConcurrentThreads INTEGER DEFAULT 8;
ALTER TABLE tsysASServers ADD COLUMN IPscanThreads INTEGER DEFAULT 8;
ALTER TABLE tsysASServers ADD COLUMN MaxDeploymentThreads INTEGER DEFAULT 10;
ALTER TABLE tsysASServers ADD COLUMN ProxyTimeout INTEGER DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN proxyPort INTEGER DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN proxyName TEXT COLLATE NOCASE DEFAULT '';
ALTER TABLE tsysASServers ADD COLUMN proxyLogin TEXT COLLATE NOCASE DEFAULT '';
ALTER TABLE tsysASServers ADD COLUMN proxyPassword TEXT COLLATE NOCASE DEFAULT '';
ALTER TABLE tsysASServers ADD COLUMN proxyDomain TEXT COLLATE NOCASE DEFAULT '';
ALTER TABLE tsysASServers ADD COLUMN ProxyPasswordKeyHash INTEGER;
CREATE TABLE tsysASOU (OU TEXT COLLATE NOCASE, Servername TEXT COLLATE NOCASE);
CREATE TABLE tsysASSites (Servername TEXT COLLATE NOCASE, Sitename TEXT COLLATE NOCASE, NetbiosName TEXT COLLATE NOCASE);
CREATE TABLE tsysDomainControllers (DomainControllerID INTEGER PRIMARY KEY AUTOINCREMENT,
  DomainControllerDns TEXT COLLATE NOCASE, DomainNetbios TEXT COLLATE NOCASE, ServerName TEXT COLLATE NOCASE);
CREATE TABLE tsysASDomains (Servername TEXT COLLATE NOCASE, Domainname TEXT COLLATE NOCASE,
  Netbiosname TEXT COLLATE NOCASE, Description TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, ScanNow BIT DEFAULT 0);
CREATE TABLE tsysASWorkgroups (Servername TEXT COLLATE NOCASE, Workgroup TEXT COLLATE NOCASE,
  Description TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, ScanNow BIT DEFAULT 0);
CREATE TABLE tsysIPScanRanges (IprangeID INTEGER PRIMARY KEY AUTOINCREMENT, Servername TEXT COLLATE NOCASE,
  Ipstart TEXT COLLATE NOCASE, Ipend TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, PingTimeout INTEGER,
  IPIgnoreWindows BIT DEFAULT 0, IPIgnoreKnownWindows BIT DEFAULT 0, DontPing BIT DEFAULT 0, NoSSH BIT DEFAULT 0,
  SSHport INTEGER, SIPport INTEGER, SavePingedIP BIT DEFAULT 0, Description TEXT COLLATE NOCASE,
  Day1 BIT, Day2 BIT, Day3 BIT, Day4 BIT, Day5 BIT, Day6 BIT, Day7 BIT, Day1time DATETIME, Day2time DATETIME,
  Day3time DATETIME, Day4time DATETIME, Day5time DATETIME, Day6time DATETIME, Day7time DATETIME,
  Recurring BIT DEFAULT 0, Minutes BIT DEFAULT 0, Waittime INTEGER DEFAULT 0, ScanNow BIT DEFAULT 0);
CREATE TABLE tsysAssetGroupScan (AssetGroupScanID INTEGER PRIMARY KEY AUTOINCREMENT, Servername TEXT COLLATE NOCASE,
  AssetGroupID INTEGER, AssetType INTEGER, Report TEXT COLLATE NOCASE, Type INTEGER, Enabled BIT DEFAULT 1,
  DNS BIT DEFAULT 0, Description TEXT COLLATE NOCASE,
  Day1 BIT, Day2 BIT, Day3 BIT, Day4 BIT, Day5 BIT, Day6 BIT, Day7 BIT, Day1time DATETIME, Day2time DATETIME,
  Day3time DATETIME, Day4time DATETIME, Day5time DATETIME, Day6time DATETIME, Day7time DATETIME,
  Recurring BIT DEFAULT 0, Minutes BIT DEFAULT 0, Waittime INTEGER DEFAULT 0, ScanNow BIT DEFAULT 0);
CREATE TABLE tsysAdsischedule (ScheduleID INTEGER PRIMARY KEY AUTOINCREMENT, Servername TEXT COLLATE NOCASE,
  Scantarget TEXT COLLATE NOCASE, Scantype INTEGER, Netbiosdomain TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1,
  Description TEXT COLLATE NOCASE,
  Day1 BIT, Day2 BIT, Day3 BIT, Day4 BIT, Day5 BIT, Day6 BIT, Day7 BIT, Day1time DATETIME, Day2time DATETIME,
  Day3time DATETIME, Day4time DATETIME, Day5time DATETIME, Day6time DATETIME, Day7time DATETIME, ScanNow BIT DEFAULT 0);
CREATE TABLE tsysUserSchedule (ScheduleID INTEGER PRIMARY KEY AUTOINCREMENT, Servername TEXT COLLATE NOCASE,
  Scantarget TEXT COLLATE NOCASE, Netbiosdomain TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, Description TEXT COLLATE NOCASE,
  Day1 BIT, Day2 BIT, Day3 BIT, Day4 BIT, Day5 BIT, Day6 BIT, Day7 BIT, Day1time DATETIME, Day2time DATETIME,
  Day3time DATETIME, Day4time DATETIME, Day5time DATETIME, Day6time DATETIME, Day7time DATETIME, ScanNow BIT DEFAULT 0);
CREATE TABLE tsysLogSchedule (ScheduleID INTEGER PRIMARY KEY AUTOINCREMENT, Servername TEXT COLLATE NOCASE,
  Scantype INTEGER, Scantarget TEXT COLLATE NOCASE, Netbiosdomain TEXT COLLATE NOCASE, EveryXvalue INTEGER,
  EveryX TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, Description TEXT COLLATE NOCASE, ScanNow BIT DEFAULT 0);
ALTER TABLE tsysAssetTypes ADD COLUMN AssetTypeIcon16 TEXT COLLATE NOCASE;
CREATE TABLE tsysIPExclude (Servername TEXT COLLATE NOCASE, IPaddress TEXT COLLATE NOCASE, Comment TEXT COLLATE NOCASE);
CREATE TABLE TsysDonotscan (AssetName TEXT COLLATE NOCASE, Comment TEXT COLLATE NOCASE, ServerName TEXT COLLATE NOCASE);
CREATE TABLE tsysAssetTypeExclude (AssetType INTEGER, ServerName TEXT COLLATE NOCASE, Comment TEXT COLLATE NOCASE);
CREATE TABLE tsysDomainExclude (ServerName TEXT COLLATE NOCASE, DomainName TEXT COLLATE NOCASE, Comment TEXT COLLATE NOCASE);
CREATE TABLE tsyseventignore (IgnoreID INTEGER PRIMARY KEY AUTOINCREMENT, Sourcename TEXT COLLATE NOCASE, Eventcode INTEGER, Comment TEXT COLLATE NOCASE);

-- Product keys, relation types, asset types and SNMP mapping, asset page options, asset groups and
-- IP locations, licences.
CREATE TABLE TsysSerials (Product TEXT COLLATE NOCASE PRIMARY KEY, Regkey TEXT COLLATE NOCASE,
  Value TEXT COLLATE NOCASE, SerialID INTEGER, Enabled BIT DEFAULT 1, Variations BIT DEFAULT 0);
CREATE TABLE tsysAssetRelationTypes (RelationTypeID INTEGER PRIMARY KEY, Name TEXT COLLATE NOCASE,
  ReverseName TEXT COLLATE NOCASE, Standard INTEGER DEFAULT 0, RelationTypeIcon10 TEXT COLLATE NOCASE,
  RelationTypeIcon16 TEXT COLLATE NOCASE);
INSERT INTO tsysAssetRelationTypes VALUES (1, 'Connected to', 'Connected to', 1, 'connected10.png', 'connected16.png');
CREATE TABLE tblAssetRelations (RelationID INTEGER PRIMARY KEY AUTOINCREMENT, Type INTEGER);
CREATE TABLE tblAssetUserRelations (RelationID INTEGER PRIMARY KEY AUTOINCREMENT, Type INTEGER);
CREATE TABLE IF NOT EXISTS tsysAssetTypes (AssetType INTEGER PRIMARY KEY, AssetTypeIcon10 TEXT COLLATE NOCASE);
ALTER TABLE tsysAssetTypes ADD COLUMN AssetTypeIcon48 TEXT COLLATE NOCASE;
INSERT OR IGNORE INTO tsysAssetTypes (AssetType, AssetTypename, AssetTypeIcon10, AssetTypeIcon16, AssetTypeIcon48)
  VALUES (-1, 'Windows', 'windows10.png', 'windows16.png', 'windows48.png');
CREATE TABLE tsysOIDlookup (LookupID INTEGER PRIMARY KEY AUTOINCREMENT, OID TEXT COLLATE NOCASE UNIQUE,
  Itemtype INTEGER, Model TEXT COLLATE NOCASE);
ALTER TABLE tsysconfig ADD COLUMN Config TEXT COLLATE NOCASE DEFAULT 'LSW';
ALTER TABLE tsysconfig ADD COLUMN Actionpath TEXT COLLATE NOCASE DEFAULT '';
ALTER TABLE tsysconfig ADD COLUMN wolport INTEGER DEFAULT 9;
ALTER TABLE tsysconfig ADD COLUMN Qrcodehostname TEXT COLLATE NOCASE DEFAULT '';
CREATE TABLE tsysactions (ActionID INTEGER PRIMARY KEY AUTOINCREMENT, Icon TEXT COLLATE NOCASE,
  Action TEXT COLLATE NOCASE, Description TEXT COLLATE NOCASE UNIQUE, sortorder INTEGER,
  enabled BIT DEFAULT 1, confirmation BIT DEFAULT 0, Advanced BIT, ishyperlink BIT DEFAULT 0);
CREATE TABLE tsysassetlinks (Vendor TEXT COLLATE NOCASE PRIMARY KEY, Assetlink TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tblState (State INTEGER PRIMARY KEY, Statename TEXT COLLATE NOCASE);
INSERT OR IGNORE INTO tblState VALUES (1, 'Active');
CREATE TABLE IF NOT EXISTS tsysCustomNames (CustomName TEXT COLLATE NOCASE PRIMARY KEY, DisplayName TEXT COLLATE NOCASE,
  Type INTEGER DEFAULT 1, "Values" TEXT COLLATE NOCASE, Info TEXT COLLATE NOCASE);
INSERT OR IGNORE INTO tsysCustomNames (CustomName, DisplayName)
  WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 20) SELECT printf('Custom%02d', i), 'Custom' || i FROM n;
CREATE TABLE IF NOT EXISTS tblAssetGroups (AssetGroupID INTEGER PRIMARY KEY AUTOINCREMENT, AssetGroup TEXT COLLATE NOCASE);
ALTER TABLE tblAssetGroups ADD COLUMN Builtin BIT DEFAULT 0;
ALTER TABLE tblAssetGroups ADD COLUMN Dynamic BIT DEFAULT 0;
CREATE UNIQUE INDEX tblAssetGroups_AssetGroup ON tblAssetGroups (AssetGroup);
INSERT OR IGNORE INTO tblAssetGroups (AssetGroupID, AssetGroup, Builtin, Dynamic) VALUES (1, 'Servers', 1, 0);
CREATE TABLE tblAssetGroupLink (AssetID INTEGER, AssetGroupID INTEGER);
CREATE TABLE tsysAssetGroupFilter (FilterID INTEGER PRIMARY KEY AUTOINCREMENT, AssetGroupID INTEGER,
  Compare INTEGER, Operator INTEGER, CompareValue TEXT COLLATE NOCASE, VersionCompareValue TEXT COLLATE NOCASE);
ALTER TABLE tblAssets ADD COLUMN IPNumeric BIGINT;
ALTER TABLE tblAssets ADD COLUMN LocationID INTEGER DEFAULT -1;
CREATE TABLE tbldomainroles (Domainrole INTEGER PRIMARY KEY, Domainrolename TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysOS (OSCode TEXT COLLATE NOCASE, OSName TEXT COLLATE NOCASE, SortOrder INTEGER);
CREATE TABLE tsysChassisTypes (ChassisType INTEGER PRIMARY KEY, Chassisname TEXT COLLATE NOCASE);
CREATE TABLE tsyslicensetype (LicenseType INTEGER PRIMARY KEY, LicenseTypename TEXT COLLATE NOCASE);
CREATE TABLE tblLicenses (LicenseidID INTEGER PRIMARY KEY AUTOINCREMENT, softwareName TEXT COLLATE NOCASE UNIQUE,
  Priceperlicense DECIMAL DEFAULT 0, LicenseType INTEGER, LicenseTypeComments TEXT COLLATE NOCASE,
  Comments TEXT COLLATE NOCASE, LicenseContact TEXT COLLATE NOCASE, LicenseContract TEXT COLLATE NOCASE,
  LicenseOwner TEXT COLLATE NOCASE, LicenseExpiration DATETIME);
CREATE TABLE tblSublicenses (LicensesubID INTEGER PRIMARY KEY AUTOINCREMENT, LicenseidID INTEGER,
  softwareName TEXT COLLATE NOCASE, softwareVersion TEXT COLLATE NOCASE, UNIQUE (softwareName, softwareVersion));
CREATE TABLE tblSublicensesOrders (LicensesuborderID INTEGER PRIMARY KEY AUTOINCREMENT, LicenseidID INTEGER,
  Comments TEXT COLLATE NOCASE, Licensekey TEXT COLLATE NOCASE, Ordernumber TEXT COLLATE NOCASE,
  Priceperlicense DECIMAL, Nrlicenses INTEGER, Orderdate DATETIME);
CREATE TABLE tblSublicenseDocs (LicenseidID INTEGER, Docname TEXT COLLATE NOCASE, Doclink TEXT COLLATE NOCASE,
  Comments TEXT COLLATE NOCASE);
CREATE TABLE tblOsLicenses (OSLicenseidID INTEGER PRIMARY KEY AUTOINCREMENT, OS TEXT COLLATE NOCASE UNIQUE,
  Priceperlicense DECIMAL DEFAULT 0, Comments TEXT COLLATE NOCASE, LicenseContact TEXT COLLATE NOCASE,
  LicenseOwner TEXT COLLATE NOCASE);
CREATE TABLE tblOssubLicenses (OSLicensesubid INTEGER PRIMARY KEY AUTOINCREMENT, OSLicenseidID INTEGER,
  OS TEXT COLLATE NOCASE UNIQUE);
CREATE TABLE tblOSSublicensesOrders (OSLicensesuborderid INTEGER PRIMARY KEY AUTOINCREMENT, OSLicenseidID INTEGER,
  Comments TEXT COLLATE NOCASE, Licensekey TEXT COLLATE NOCASE, Ordernumber TEXT COLLATE NOCASE,
  Priceperlicense DECIMAL, Nrlicenses INTEGER, Orderdate DATETIME);
CREATE TABLE tblOSSublicenseDocs (OSLicenseidID INTEGER, Docname TEXT COLLATE NOCASE, Doclink TEXT COLLATE NOCASE,
  Comments TEXT COLLATE NOCASE);
CREATE TABLE tsysSqlLicenseTypes (LicenseType INTEGER PRIMARY KEY, LicenseTypename TEXT COLLATE NOCASE);
CREATE TABLE tblSqlLicenses (LicenseID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT COLLATE NOCASE,
  LicenseType INTEGER, LicenseTypeComments TEXT COLLATE NOCASE, PricePerServer DECIMAL, NrOfTerms INTEGER,
  PricePerTerm DECIMAL, SharedCAL BIT DEFAULT 0, Comments TEXT COLLATE NOCASE, LicenseContact TEXT COLLATE NOCASE,
  LicenseOwner TEXT COLLATE NOCASE, LicenseExpiration DATETIME);
CREATE TABLE tblSqlLicensesOrders (Licenseorderid INTEGER PRIMARY KEY AUTOINCREMENT, LicenseID INTEGER,
  Comments TEXT COLLATE NOCASE, Ordernumber TEXT COLLATE NOCASE, Priceperlicense DECIMAL, Nrlicenses INTEGER,
  Orderdate DATETIME);
CREATE TABLE tblSqlLicensesServerOrders (Licenseorderid INTEGER PRIMARY KEY AUTOINCREMENT, LicenseID INTEGER,
  Comments TEXT COLLATE NOCASE, Ordernumber TEXT COLLATE NOCASE, Priceperlicense DECIMAL, Nrlicenses INTEGER,
  Orderdate DATETIME);
CREATE TABLE tblSqlLicenseDocs (LicenseID INTEGER, Docname TEXT COLLATE NOCASE, Doclink TEXT COLLATE NOCASE,
  Comments TEXT COLLATE NOCASE);
CREATE TABLE tblSqlSubServers (SubServerID INTEGER PRIMARY KEY AUTOINCREMENT, LicenseID INTEGER,
  Name TEXT COLLATE NOCASE, AssetName TEXT COLLATE NOCASE);
CREATE TABLE tblSqlServers (AssetID INTEGER, displayVersion TEXT COLLATE NOCASE, skuName TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tblSoftwareUni (SoftID INTEGER PRIMARY KEY AUTOINCREMENT, SoftwareName TEXT COLLATE NOCASE);
ALTER TABLE tblSoftwareUni ADD COLUMN SoftwarePublisher TEXT COLLATE NOCASE;
CREATE TABLE IF NOT EXISTS tblSoftware (SoftID INTEGER, SoftwareVersion TEXT COLLATE NOCASE, MSI BIT DEFAULT 0);
ALTER TABLE tblSoftware ADD COLUMN AssetID INTEGER;

-- Agent assets: the assets that report through the agent (Echo.GetAllAssets), their
-- agent groups, and the asset and operating system columns the list shows.
CREATE TABLE IF NOT EXISTS tblDalteLorGroup (DalteLorGroupID UNIQUEIDENTIFIER PRIMARY KEY, Name TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tblDalteLorAsset (DalteLorAssetID UNIQUEIDENTIFIER PRIMARY KEY, AssetID INTEGER,
  DalteLorGroupID UNIQUEIDENTIFIER, Status INTEGER, ComputerUnique TEXT COLLATE NOCASE, PartofDomain BIT);
CREATE TABLE IF NOT EXISTS tblOperatingsystem (AssetID INTEGER, Caption TEXT COLLATE NOCASE);
ALTER TABLE tblAssets ADD COLUMN Domain TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN Username TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN SP INTEGER;
ALTER TABLE tblAssets ADD COLUMN Description TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN LastDalteLor DATETIME;

-- Performance scanning targets, the first-run wizard, the upgrade page and the custom actions help page.
CREATE TABLE tblPerformanceTargets (TargetID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT COLLATE NOCASE,
  TargetGroupType INTEGER, Interval INTEGER, AssetGroupID INTEGER, ReportQuery TEXT COLLATE NOCASE,
  Enabled BIT DEFAULT 1, Lastscanned DATETIME, Errortext TEXT COLLATE NOCASE);
CREATE TABLE tblPerformanceTargetAssets (TargetID INTEGER, AssetID INTEGER);
ALTER TABLE tsysconfig ADD COLUMN ServerCurrentlyUpdating TEXT COLLATE NOCASE;
INSERT INTO tsysPermissions (Name) VALUES ('System_configuration');
INSERT INTO tsysRolePermissions SELECT 1, PermissionID FROM tsysPermissions WHERE Name = 'System_configuration';
-- The first-run wizard: the scanning server's setup facts and the network interfaces its setup found (written by
-- the setup), the global credentials it fills (one row per type, GlobalKey = 1), the update check's time.
ALTER TABLE tsysASServers ADD COLUMN DNSName TEXT COLLATE NOCASE;
ALTER TABLE tsysASServers ADD COLUMN DomainName TEXT COLLATE NOCASE;
ALTER TABLE tsysASServers ADD COLUMN IsDomain BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN Currentuser TEXT COLLATE NOCASE;
ALTER TABLE tsysASServers ADD COLUMN startIP TEXT COLLATE NOCASE;
ALTER TABLE tsysASServers ADD COLUMN endIP TEXT COLLATE NOCASE;
ALTER TABLE tsysASServers ADD COLUMN is64bit BIT DEFAULT 1;
ALTER TABLE tsysASServers ADD COLUMN activescanning BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN workgroupscanning BIT DEFAULT 0;
ALTER TABLE tsysASServers ADD COLUMN IPscannow BIT DEFAULT 0;
ALTER TABLE tsysconfig ADD COLUMN LastUpdateCheck DATETIME;
CREATE TABLE tsysInitialNetworkInterfaces (InterfaceID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT COLLATE NOCASE,
  Ipstart TEXT COLLATE NOCASE, Ipend TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysCredentials (CredID INTEGER PRIMARY KEY AUTOINCREMENT, Credname TEXT COLLATE NOCASE,
  Username TEXT COLLATE NOCASE, Password TEXT COLLATE NOCASE, Blank BIT DEFAULT 0, CredType INTEGER,
  IsGlobal BIT DEFAULT 0, KeyHash INTEGER, ApplicationId TEXT COLLATE NOCASE, GlobalKey INTEGER,
  AzureApplicationID TEXT COLLATE NOCASE);
INSERT INTO tsysCredentials (Credname, Username, Password, CredType, IsGlobal, GlobalKey)
  SELECT 'Global ' || t.n, '', '', t.n, 1, 1 FROM (SELECT 1 AS n UNION SELECT 2 UNION SELECT 3 UNION SELECT 4
  UNION SELECT 7 UNION SELECT 8 UNION SELECT 10 UNION SELECT 11) t
  WHERE NOT EXISTS (SELECT 1 FROM tsysCredentials c WHERE c.GlobalKey = 1 AND c.CredType = t.n);

-- Assets: the asset list and search, the asset page and its menu, editing, comments,
-- documents, relations, groups, locations, maps, rescans, Wake-on-LAN, QR codes, mass edit, delete;
-- the scanned VMware, Citrix, Exchange, Intune, PowerShell, AWS and Azure data the asset page reads.
ALTER TABLE tblAssets ADD COLUMN ManualMAC BIT DEFAULT 0;
ALTER TABLE tblAssets ADD COLUMN OScode TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN FQDN TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN Uptime INTEGER;
ALTER TABLE tblAssets ADD COLUMN Memory INTEGER;
ALTER TABLE tblAssets ADD COLUMN Processor TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN NrProcessors INTEGER;
ALTER TABLE tblAssets ADD COLUMN Firstseen DATETIME;
ALTER TABLE tblAssets ADD COLUMN Userdomain TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN BuildNumber TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN Scanserver TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN Mac TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN LastSaved DATETIME;
ALTER TABLE tblAssets ADD COLUMN HostTypeId INTEGER;
ALTER TABLE tblAssets ADD COLUMN AssetNameLock BIT DEFAULT 0;
ALTER TABLE tblAssets ADD COLUMN AssetTypeLock BIT DEFAULT 0;
ALTER TABLE tblAssets ADD COLUMN Descriptionlock BIT DEFAULT 0;
ALTER TABLE tblAssets ADD COLUMN Version TEXT COLLATE NOCASE;
ALTER TABLE tblAssets ADD COLUMN LastLsFallBack DATETIME;
ALTER TABLE tblAssetCustom ADD COLUMN CustID INTEGER;
ALTER TABLE tblAssetCustom ADD COLUMN LockSystemSKU BIT DEFAULT 0;
ALTER TABLE tblAssetCustom ADD COLUMN SystemSKU TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN PurchaseDate DATETIME;
ALTER TABLE tblAssetCustom ADD COLUMN Warrantydate DATETIME;
ALTER TABLE tblAssetCustom ADD COLUMN LastPatched DATETIME;
ALTER TABLE tblAssetCustom ADD COLUMN LastFullbackup DATETIME;
ALTER TABLE tblAssetCustom ADD COLUMN LastFullimage DATETIME;
ALTER TABLE tblAssetCustom ADD COLUMN OrderNumber TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Comments TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Location TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN LocationLock BIT DEFAULT 0;
ALTER TABLE tblAssetCustom ADD COLUMN Building TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Department TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Branchoffice TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN BarCode TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Manufacturer TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN ManufacturerLock BIT DEFAULT 0;
ALTER TABLE tblAssetCustom ADD COLUMN Contact TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN ContactLock BIT DEFAULT 0;
ALTER TABLE tblAssetCustom ADD COLUMN Model TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN ModelLock BIT DEFAULT 0;
ALTER TABLE tblAssetCustom ADD COLUMN HTTPTitle TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN HttpServer TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN HttpsServer TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN SnmpOID TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN SMTPheader TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN FTPheader TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Serialnumber TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN SerialnumberLock BIT DEFAULT 0;
ALTER TABLE tblAssetCustom ADD COLUMN Printedpages INTEGER;
ALTER TABLE tblAssetCustom ADD COLUMN Printerstatus TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom1 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom2 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom3 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom4 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom5 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom6 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom7 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom8 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom9 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom10 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom11 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom12 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom13 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom14 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom15 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom16 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom17 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom18 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom19 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN Custom20 TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN DNSName TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN PurchaseDateLock BIT DEFAULT 0;
ALTER TABLE tblAssetCustom ADD COLUMN WarrantyDateLock BIT DEFAULT 0;
ALTER TABLE tblAssetCustom ADD COLUMN SSHServer TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN HardwareVersion TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN SoftwareVersion TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN FirmwareVersion TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN DeviceVersion TEXT COLLATE NOCASE;
ALTER TABLE tblAssetCustom ADD COLUMN PreventCleanup BIT DEFAULT 0;
ALTER TABLE tblAssetCustom ADD COLUMN PrintedColorPages INTEGER;
ALTER TABLE tblAssetCustom ADD COLUMN PrintedMonoPages INTEGER;
ALTER TABLE tsysconfig ADD COLUMN MassEditInfo BIT DEFAULT 1;
ALTER TABLE tblAssetRelations ADD COLUMN ParentAssetID INTEGER;
ALTER TABLE tblAssetRelations ADD COLUMN ChildAssetID INTEGER;
ALTER TABLE tblAssetRelations ADD COLUMN Comments TEXT COLLATE NOCASE;
ALTER TABLE tblAssetRelations ADD COLUMN StartDate DATETIME;
ALTER TABLE tblAssetRelations ADD COLUMN EndDate DATETIME;
ALTER TABLE tblAssetRelations ADD COLUMN posX INTEGER;
ALTER TABLE tblAssetRelations ADD COLUMN posY INTEGER;
ALTER TABLE tblAssetRelations ADD COLUMN Lastchanged DATETIME;
ALTER TABLE tblAssetUserRelations ADD COLUMN Username TEXT COLLATE NOCASE;
ALTER TABLE tblAssetUserRelations ADD COLUMN Userdomain TEXT COLLATE NOCASE;
ALTER TABLE tblAssetUserRelations ADD COLUMN AssetID INTEGER;
ALTER TABLE tblAssetUserRelations ADD COLUMN Comments TEXT COLLATE NOCASE;
ALTER TABLE tblAssetUserRelations ADD COLUMN StartDate DATETIME;
ALTER TABLE tblAssetUserRelations ADD COLUMN EndDate DATETIME;
ALTER TABLE tsysPackageLogs ADD COLUMN PackageID INTEGER;
ALTER TABLE tsysPackageLogs ADD COLUMN AssetID INTEGER;
INSERT OR IGNORE INTO tsysAssetRelationTypes VALUES (14, 'Location', 'Location of', 1, 'location10.png', 'location16.png');
INSERT OR IGNORE INTO tsysAssetTypes (AssetType, AssetTypename, AssetTypeIcon10, AssetTypeIcon16, AssetTypeIcon48)
  VALUES (0, 'Unknown', 'unknown10.png', 'unknown16.png', 'unknown48.png'), (66, 'Location', 'location10.png', 'location16.png', 'location48.png');
INSERT OR IGNORE INTO tsysIPLocations (LocationID, StartIP, EndIP, IPLocation) VALUES (-1, 0, 0, 'Default location');
CREATE TABLE tblAssetComments (CommentID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID INTEGER, Comment TEXT COLLATE NOCASE,
  AddedBy TEXT COLLATE NOCASE, Added DATETIME DEFAULT (datetime('now','localtime')));
CREATE TABLE tblAssetDocs (DocID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID INTEGER, Docname TEXT COLLATE NOCASE,
  Docguid TEXT COLLATE NOCASE, AddedBy TEXT COLLATE NOCASE, Added DATETIME DEFAULT (datetime('now','localtime')));
CREATE TABLE tsysscanqueue (QueueID INTEGER PRIMARY KEY AUTOINCREMENT, Scantarget TEXT COLLATE NOCASE, Type INTEGER,
  Servername TEXT COLLATE NOCASE, Queued DATETIME DEFAULT (datetime('now','localtime')));
CREATE TABLE tsysWarrantyQueue (AssetID INTEGER, Queued DATETIME);
CREATE TABLE tblWarranty (AssetId INTEGER, LastWarrantySuccess DATETIME);
CREATE TABLE tblAssetMergeLinks (OldAssetID INTEGER, NewAssetID INTEGER);
CREATE TABLE tblAssetMacAddress (MacID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID INTEGER, Mac TEXT COLLATE NOCASE);
ALTER TABLE tblDalteLorAsset ADD COLUMN HostType INTEGER;
ALTER TABLE tblDalteLorAsset ADD COLUMN LastChanged DATETIME;
CREATE TABLE tblADComputers (AssetID INTEGER, OU TEXT COLLATE NOCASE);
CREATE TABLE tblLinuxSystem (AssetID INTEGER, OSRelease TEXT COLLATE NOCASE);
CREATE TABLE tblMacOSInfo (AssetID INTEGER, SystemVersion TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tblOperatingsystem (AssetID INTEGER, Caption TEXT COLLATE NOCASE);
CREATE TABLE tblComputersystem (AssetID INTEGER, SystemType TEXT COLLATE NOCASE);
CREATE TABLE tsysvendorlogos (Vendor TEXT COLLATE NOCASE, logo TEXT COLLATE NOCASE);
CREATE TABLE tsysHostType (HostTypeId INTEGER PRIMARY KEY, HostTypeIcon TEXT COLLATE NOCASE);
CREATE TABLE tblCPlogoninfo (AssetID INTEGER, Username TEXT COLLATE NOCASE, Domain TEXT COLLATE NOCASE, logontime DATETIME);
CREATE TABLE tblSNMPAssetMac (AssetID INTEGER, AssetMacAddress TEXT COLLATE NOCASE, IfIndex INTEGER, LastSeen DATETIME, online BIT DEFAULT 1);
CREATE TABLE tblOIDKeys (AssetID INTEGER, OID TEXT COLLATE NOCASE, Value TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysDonotscan (AssetName TEXT COLLATE NOCASE, ServerName TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysIPExclude (StartIP TEXT COLLATE NOCASE, EndIP TEXT COLLATE NOCASE, ServerName TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysDomainExclude (DomainName TEXT COLLATE NOCASE, ServerName TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysAssetTypeExclude (AssetType INTEGER, ServerName TEXT COLLATE NOCASE);
CREATE TABLE tblVmwareVcenters (VcenterID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID INTEGER);
CREATE TABLE tblVmwareDatacenters (DatacenterID INTEGER PRIMARY KEY AUTOINCREMENT, VcenterID INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblVmwareHostCluster (HostClusterID INTEGER PRIMARY KEY AUTOINCREMENT, DatacenterID INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblVmwareDatastoreCluster (DatastoreClusterID INTEGER PRIMARY KEY AUTOINCREMENT, DatacenterID INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblVmwareDatastoreClusterRule (DatastoreClusterID INTEGER);
CREATE TABLE tblVmwareDatastoreClusterVmOverride (DatastoreClusterID INTEGER);
CREATE TABLE tblVmwareInfo (VmwareID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID INTEGER, HostName TEXT COLLATE NOCASE,
  ManagementServerIp TEXT COLLATE NOCASE, DatacenterID INTEGER, HostClusterID INTEGER, DatastoreClusterID INTEGER);
CREATE TABLE tblVmwareNetwork (VmwareID INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblVmwareDatastore (DatastoreID INTEGER PRIMARY KEY AUTOINCREMENT, DatacenterID INTEGER, DatastoreClusterID INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblVmwareHostDatastore (VmwareID INTEGER, DatastoreID INTEGER);
CREATE TABLE tblVmwareDisk (DatastoreID INTEGER);
CREATE TABLE tblVmwareProductInfo (VmwareID INTEGER, VcenterID INTEGER);
CREATE TABLE tblVmwareGuest (GuestID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID INTEGER, HostID INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblVmwareGuestNetwork (GuestID INTEGER);
CREATE TABLE tblVmwareSnapshot (GuestID INTEGER);
CREATE TABLE tblCitrixPool (PoolId INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER, Name TEXT COLLATE NOCASE, MasterHostId INTEGER,
  DefaultStorageId INTEGER, CrashDumpStorageId INTEGER, SuspendImageStorageId INTEGER);
CREATE TABLE tblCitrixHost (HostId INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER, PoolId INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblCitrixGuest (GuestId INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER, HostId INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblCitrixNetwork (NetworkId INTEGER PRIMARY KEY AUTOINCREMENT, PoolId INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblCitrixPhysicalInterface (PhysicalInterfaceId INTEGER PRIMARY KEY AUTOINCREMENT, HostId INTEGER);
CREATE TABLE tblCitrixVirtualInterface (VirtualInterfaceId INTEGER PRIMARY KEY AUTOINCREMENT, GuestId INTEGER);
CREATE TABLE tblCitrixStorage (StorageId INTEGER PRIMARY KEY AUTOINCREMENT, PoolId INTEGER);
CREATE TABLE tblCitrixPhysicalBlockDevice (PhysicalBlockDeviceId INTEGER PRIMARY KEY AUTOINCREMENT, HostId INTEGER, StorageId INTEGER);
CREATE TABLE tblCitrixVirtualDiskImage (VirtualDiskImageId INTEGER PRIMARY KEY AUTOINCREMENT, StorageId INTEGER);
CREATE TABLE tblCitrixVirtualBlockDevice (VirtualBlockDeviceId INTEGER PRIMARY KEY AUTOINCREMENT, GuestId INTEGER);
CREATE TABLE tblCitrixAppliance (ApplianceId INTEGER PRIMARY KEY AUTOINCREMENT, PoolId INTEGER);
CREATE TABLE tsysCitrixHostExtraInfoTypes (InfoTypeId INTEGER PRIMARY KEY, Name TEXT COLLATE NOCASE, ExtraInfoTypeIcon16 TEXT COLLATE NOCASE);
CREATE TABLE tsysCitrixGuestExtraInfoTypes (InfoTypeId INTEGER PRIMARY KEY, Name TEXT COLLATE NOCASE, ExtraInfoTypeIcon16 TEXT COLLATE NOCASE);
CREATE TABLE tblIntuneDevice (Id INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER, IntuneContainerId INTEGER,
  AdministrativeUnitId INTEGER, DeviceCategoryId INTEGER);
CREATE TABLE tblIntuneAdministrativeUnit (Id INTEGER PRIMARY KEY AUTOINCREMENT);
CREATE TABLE tblIntuneDeviceCategory (Id INTEGER PRIMARY KEY AUTOINCREMENT);
CREATE TABLE tblAzureResourceGroup (Id INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER, Name TEXT COLLATE NOCASE, SubscriptionId TEXT COLLATE NOCASE);
CREATE TABLE tblAzureVirtualMachine (Id INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER, AzureResourceGroupId INTEGER);
CREATE TABLE tblAzureNetworkInterface (Id INTEGER PRIMARY KEY AUTOINCREMENT, AzureVirtualMachineId INTEGER, PublicIpAddress TEXT COLLATE NOCASE);
CREATE TABLE tblAWSContainer (AwsContainerId INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER);
CREATE TABLE tblAWSInstance (AwsInstanceId INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER, AwsContainerId INTEGER);
CREATE TABLE tblExchangeServer (ExchangeServerId INTEGER PRIMARY KEY AUTOINCREMENT, AssetId INTEGER);
CREATE TABLE tsysPowershellDefinitions (PowershellDefinitionId INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT COLLATE NOCASE);
CREATE TABLE tblPowershellResults (PowershellDefinitionId INTEGER, AssetId INTEGER, Result TEXT COLLATE NOCASE);
CREATE TABLE tblAWSNetworkInterface (AwsNetworkInterfaceId INTEGER PRIMARY KEY AUTOINCREMENT, AwsInstanceId INTEGER);
CREATE TABLE tblAWSVolume (AwsVolumeId INTEGER PRIMARY KEY AUTOINCREMENT, AwsInstanceId INTEGER);
CREATE TABLE tblAWSSecurityGroup (AwsSecurityGroupId INTEGER PRIMARY KEY AUTOINCREMENT, AwsContainerId INTEGER);
CREATE TABLE tblAWSInstanceSecurityGroup (AwsInstanceId INTEGER, AwsSecurityGroupId INTEGER);
INSERT INTO tsysDBObjects (DBobjName, query) VALUES
  ('web50getassetlink', 'SELECT Vendor, Assetlink FROM tsysassetlinks WHERE Vendor = @vendor'),
  ('web50errors', 'SELECT ErrorText, ErrorType, Lastchanged FROM tblErrors WHERE AssetID = @AssetID ORDER BY Lastchanged DESC'),
  ('Web50GetAD', 'SELECT * FROM tblADComputers WHERE AssetID = @comp'),
  ('web50getdiskspace', 'SELECT Caption, Size, Freespace FROM tblDiskdrives WHERE AssetID = @comp ORDER BY Caption');
CREATE TABLE tblErrors (AssetID INTEGER, ErrorText TEXT COLLATE NOCASE, ErrorType INTEGER, Lastchanged DATETIME);
CREATE TABLE tblDiskdrives (AssetID INTEGER, Caption TEXT COLLATE NOCASE, Size BIGINT, Freespace BIGINT);
CREATE TABLE TsysMemorytypes (Memorytype INTEGER PRIMARY KEY, MemoryName TEXT COLLATE NOCASE);
CREATE TABLE tblPhysicalMemory (AssetID INTEGER, MemoryType INTEGER);
CREATE TABLE tblSoundDevice (AssetID INTEGER, Caption TEXT COLLATE NOCASE);
CREATE TABLE tblBaseBoard (AssetID INTEGER, Manufacturer TEXT COLLATE NOCASE, Product TEXT COLLATE NOCASE);
CREATE TABLE tblVideoController (AssetID INTEGER, AdapterRAM BIGINT, AdapterCompatibility TEXT COLLATE NOCASE, Caption TEXT COLLATE NOCASE);
CREATE TABLE tblCDROMDrive (AssetID INTEGER, Caption TEXT COLLATE NOCASE, Drive TEXT COLLATE NOCASE);
CREATE TABLE tblNetwork (AssetID INTEGER, DefaultIPGateway TEXT COLLATE NOCASE, Description TEXT COLLATE NOCASE, IPAddress TEXT COLLATE NOCASE,
  IPSubnet TEXT COLLATE NOCASE, MACaddress TEXT COLLATE NOCASE, IPEnabled BIT);
CREATE TABLE tblSNMPInfo (AssetID INTEGER, IfIndex INTEGER, Portname TEXT COLLATE NOCASE, IfDescription TEXT COLLATE NOCASE,
  ifName TEXT COLLATE NOCASE, ifAlias TEXT COLLATE NOCASE, IfType INTEGER, Uplink BIT, IfMTU INTEGER, IfSpeed BIGINT,
  IfIPAddress TEXT COLLATE NOCASE, IfMask TEXT COLLATE NOCASE, IfMacaddress TEXT COLLATE NOCASE, IfAdminstatus INTEGER,
  IfOperstatus INTEGER, Vlan TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS htblticketasset (ticketid INTEGER, assetid INTEGER);
CREATE TABLE IF NOT EXISTS htblshownclientrelations (RelationTypeID INTEGER);
CREATE TABLE tblVproAMT (AssetID INTEGER, HTTPVersion TEXT COLLATE NOCASE, RMCPPingVersion TEXT COLLATE NOCASE, HTTPS BIT);
CREATE TABLE tblcustdevprinter (AssetID INTEGER, Tonernr INTEGER, Tonername TEXT COLLATE NOCASE, Tonerpercentage INTEGER);
CREATE TABLE tblLinuxNetworkDetection (AssetID INTEGER, Name TEXT COLLATE NOCASE, Ipv4 TEXT COLLATE NOCASE, Ipv6 TEXT COLLATE NOCASE,
  Subnetmask TEXT COLLATE NOCASE, Mac TEXT COLLATE NOCASE);
CREATE TABLE tblMacNetwork (AssetID INTEGER, Name TEXT COLLATE NOCASE, Ipv4 TEXT COLLATE NOCASE, Ipv4Mask TEXT COLLATE NOCASE,
  Mac TEXT COLLATE NOCASE, Gateway TEXT COLLATE NOCASE);
CREATE TABLE tblSNMPIfTypes (IfType INTEGER PRIMARY KEY, IfTypename TEXT COLLATE NOCASE);

-- AWS asset sections: an EC2 instance's interfaces, volumes and security groups (with their
-- permissions and IP ranges), a VPC's subnets (with their IPv6 blocks), security groups and instances.
ALTER TABLE tblAWSInstance ADD COLUMN Name TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN InstanceId TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN Region TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN AvailabilityZone TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN AwsHost TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN State TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN InstanceType TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN ImageId TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN Platform TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN Architecture TEXT COLLATE NOCASE;
ALTER TABLE tblAWSInstance ADD COLUMN CoreCount INTEGER;
ALTER TABLE tblAWSInstance ADD COLUMN LastSeen DATETIME;
ALTER TABLE tblAWSInstance ADD COLUMN LastTried DATETIME;
ALTER TABLE tblAWSInstance ADD COLUMN LastChanged DATETIME;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN NetworkInterfaceId TEXT COLLATE NOCASE;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN PrivateDnsName TEXT COLLATE NOCASE;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN PrivateIpAddress TEXT COLLATE NOCASE;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN SubnetId TEXT COLLATE NOCASE;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN MacAddress TEXT COLLATE NOCASE;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN OwnerId TEXT COLLATE NOCASE;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN Status TEXT COLLATE NOCASE;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN SourceDestCheck BIT DEFAULT 0;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN DeleteOnTermination BIT DEFAULT 0;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN AttachTime DATETIME;
ALTER TABLE tblAWSNetworkInterface ADD COLUMN LastChanged DATETIME;
ALTER TABLE tblAWSVolume ADD COLUMN VolumeId TEXT COLLATE NOCASE;
ALTER TABLE tblAWSVolume ADD COLUMN Size BIGINT;
ALTER TABLE tblAWSVolume ADD COLUMN VolumeType TEXT COLLATE NOCASE;
ALTER TABLE tblAWSVolume ADD COLUMN Encrypted BIT DEFAULT 0;
ALTER TABLE tblAWSVolume ADD COLUMN LastChanged DATETIME;
ALTER TABLE tblAWSSecurityGroup ADD COLUMN GroupId TEXT COLLATE NOCASE;
ALTER TABLE tblAWSSecurityGroup ADD COLUMN Name TEXT COLLATE NOCASE;
ALTER TABLE tblAWSSecurityGroup ADD COLUMN LastChanged DATETIME;
CREATE TABLE tblAWSSecurityGroupPermission (AwsSecurityGroupPermissionId INTEGER PRIMARY KEY AUTOINCREMENT,
  AwsSecurityGroupId INTEGER, FromPort INTEGER, ToPort INTEGER, IpProtocol TEXT COLLATE NOCASE, LastChanged DATETIME);
CREATE TABLE tblAWSSecurityGroupPermissionIpRange (AwsSecurityGroupPermissionId INTEGER, CidrIp TEXT COLLATE NOCASE,
  Decription TEXT COLLATE NOCASE, LastChanged DATETIME);
CREATE TABLE tblAWSSubnet (AwsSubnetId INTEGER PRIMARY KEY AUTOINCREMENT, AwsContainerId INTEGER, SubnetId TEXT COLLATE NOCASE,
  AvailabilityZone TEXT COLLATE NOCASE, AvailableIpAddressCount INTEGER, CidrBlock TEXT COLLATE NOCASE,
  DefaultForAz BIT DEFAULT 0, MapPublicIpOnLaunch BIT DEFAULT 0, State TEXT COLLATE NOCASE, LastChanged DATETIME);
CREATE TABLE tblAWSSubnetIpv6CidrBlock (AwsSubnetId INTEGER, Ipv6CidrBlock TEXT COLLATE NOCASE, State TEXT COLLATE NOCASE,
  LastChanged DATETIME);

-- The Azure overview widget: each resource group's virtual machines (with their network interfaces,
-- data disks and extensions), networks and subnets, disks, network security groups and rules; a widget's
-- settings kept with its place on a tab.
ALTER TABLE tblAzureVirtualMachine ADD COLUMN Name TEXT COLLATE NOCASE;
ALTER TABLE tblAzureNetworkInterface ADD COLUMN Name TEXT COLLATE NOCASE;
CREATE TABLE tblAzureExtension (Id INTEGER PRIMARY KEY AUTOINCREMENT, AzureVirtualMachineId INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblAzureDisk (Id INTEGER PRIMARY KEY AUTOINCREMENT, AzureResourceGroupId INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblAzureVirtualMachineDataDisk (AzureVirtualMachineId INTEGER, AzureDiskId INTEGER);
CREATE TABLE tblAzureNetwork (Id INTEGER PRIMARY KEY AUTOINCREMENT, AzureResourceGroupId INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblAzureSubnet (Id INTEGER PRIMARY KEY AUTOINCREMENT, AzureNetworkId INTEGER, Name TEXT COLLATE NOCASE);
CREATE TABLE tblAzureNetworkSecurityGroup (Id INTEGER PRIMARY KEY AUTOINCREMENT, AzureResourceGroupId INTEGER,
  Name TEXT COLLATE NOCASE);
CREATE TABLE tblAzureSecurityRule (Id INTEGER PRIMARY KEY AUTOINCREMENT, AzureNetworkSecurityGroupId INTEGER,
  Name TEXT COLLATE NOCASE);
ALTER TABLE tsysWebTabControls ADD COLUMN Settings TEXT COLLATE NOCASE;

-- Scanning targets in the cloud and the scanning credentials (with the rest of the scanning configuration): the
-- AWS regions, Office 365, Azure and Intune targets with their weekly schedules, the credentials (their
-- passwords encoded with the site's credential key) and their mappings to targets, the scan queue, the
-- active scanning settings; one IP range per server, start and end.
CREATE TABLE tsysScanSchedule (ScheduleId INTEGER PRIMARY KEY AUTOINCREMENT, Day1 BIT, Day2 BIT, Day3 BIT, Day4 BIT,
  Day5 BIT, Day6 BIT, Day7 BIT, Day1Time DATETIME, Day2Time DATETIME, Day3Time DATETIME, Day4Time DATETIME,
  Day5Time DATETIME, Day6Time DATETIME, Day7Time DATETIME, Recurring BIT DEFAULT 0, Waittime INTEGER DEFAULT 0, Minutes BIT DEFAULT 0);
CREATE TABLE tsysAWSRegion (RegionId INTEGER PRIMARY KEY, Name TEXT COLLATE NOCASE, Icon TEXT COLLATE NOCASE);
INSERT INTO tsysAWSRegion (RegionId, Name, Icon) VALUES (0, 'All regions', 'aws16.png'), (1, 'us-east-1', 'aws16.png'),
  (2, 'us-west-2', 'aws16.png'), (3, 'eu-west-1', 'aws16.png'), (4, 'eu-central-1', 'aws16.png'), (5, 'ap-southeast-1', 'aws16.png');
CREATE TABLE tsysAWSScanningRegion (ScanningRegionId INTEGER PRIMARY KEY AUTOINCREMENT, RegionId INTEGER,
  Servername TEXT COLLATE NOCASE, Description TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, ScheduleId INTEGER,
  ScanNow BIT DEFAULT 0, Lastscanned DATETIME, ErrorText TEXT COLLATE NOCASE);
CREATE TABLE tsysO365ScanningTarget (ScanningTargetId INTEGER PRIMARY KEY AUTOINCREMENT, Servername TEXT COLLATE NOCASE,
  Description TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, ScheduleId INTEGER, ScanNow BIT DEFAULT 0, Lastscanned DATETIME,
  ErrorText TEXT COLLATE NOCASE);
CREATE TABLE tsysO365ScanningTargetCredential (ScanningTargetId INTEGER, CredId INTEGER, OrderNr INTEGER DEFAULT 1);
CREATE TABLE tsysAzureScanningTarget (ScanningTargetId INTEGER PRIMARY KEY AUTOINCREMENT, Servername TEXT COLLATE NOCASE,
  Name TEXT COLLATE NOCASE, Description TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, ScheduleId INTEGER, ScanNow BIT DEFAULT 0,
  Lastscanned DATETIME, ErrorText TEXT COLLATE NOCASE);
CREATE TABLE tsysAzureScanningTargetFilter (ScanningTargetId INTEGER, FilterType INTEGER, Filter TEXT COLLATE NOCASE);
CREATE TABLE tsysIntuneScanningTarget (Id INTEGER PRIMARY KEY AUTOINCREMENT, Servername TEXT COLLATE NOCASE,
  Description TEXT COLLATE NOCASE, Enabled BIT DEFAULT 1, ScheduleId INTEGER, ScanNow BIT DEFAULT 0, Lastscanned DATETIME,
  ErrorText TEXT COLLATE NOCASE);
CREATE TABLE tsysCredentialMapping (MappingType INTEGER, TargetId TEXT COLLATE NOCASE, CredID INTEGER, OrderNr INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS tsysscanqueue (QueueID INTEGER PRIMARY KEY AUTOINCREMENT, Scantarget TEXT COLLATE NOCASE, Type INTEGER,
  Servername TEXT COLLATE NOCASE, Queued DATETIME DEFAULT (datetime('now','localtime')));
ALTER TABLE tsysASServers ADD COLUMN ActiveScanningInterval INTEGER DEFAULT 60;
ALTER TABLE tsysASServers ADD COLUMN ActiveScanningMinRescanTime INTEGER DEFAULT 24;
ALTER TABLE tsysASServers ADD COLUMN ActiveScanningMaxRescanTime INTEGER DEFAULT 168;
CREATE UNIQUE INDEX tsysIPScanRangesUnique ON tsysIPScanRanges (Servername, Ipstart, Ipend);
ALTER TABLE tsysASDomains ADD COLUMN LastScanned DATETIME;
ALTER TABLE tsysASDomains ADD COLUMN ErrorText TEXT COLLATE NOCASE;
ALTER TABLE tsysASWorkgroups ADD COLUMN LastScanned DATETIME;
ALTER TABLE tsysASWorkgroups ADD COLUMN ErrorText TEXT COLLATE NOCASE;
ALTER TABLE tsysIPScanRanges ADD COLUMN LastIPscan DATETIME;
ALTER TABLE tsysAssetGroupScan ADD COLUMN LastAssetTypescan DATETIME;
ALTER TABLE tsysAdsischedule ADD COLUMN LastScanned DATETIME;
ALTER TABLE tsysAdsischedule ADD COLUMN ErrorText TEXT COLLATE NOCASE;
ALTER TABLE tsysUserSchedule ADD COLUMN LastScanned DATETIME;
ALTER TABLE tsysUserSchedule ADD COLUMN ErrorText TEXT COLLATE NOCASE;
ALTER TABLE tsysLogSchedule ADD COLUMN LastScanned DATETIME;
CREATE TABLE IF NOT EXISTS tblDalteLorRelayConfig (Servername TEXT COLLATE NOCASE, Enabled BIT DEFAULT 0);

-- An AWS asset's hardware page (hardwareawsinstance.aspx): its right (LimitedAccess) and the Web50hw
-- objects it runs by its section's name, over the instance's stored rows.
INSERT INTO tsysPermissions (Name) VALUES ('LimitedAccess');
INSERT INTO tsysRolePermissions SELECT 1, PermissionID FROM tsysPermissions WHERE Name = 'LimitedAccess';
INSERT INTO tsysDBObjects (DBobjName, query) VALUES
  ('Web50hwawsinstance', 'SELECT InstanceId AS [Instance id], Name, State, InstanceType AS [Instance type], Region,
    AvailabilityZone AS [Availability zone], Platform, Architecture, CoreCount AS [Core count], LastSeen AS [Last seen],
    LastChanged AS [Last changed] FROM tblAWSInstance WHERE AssetId = @AssetID'),
  ('Web50hwawsami', 'SELECT ImageId AS [AMI id], Platform, Architecture FROM tblAWSInstance
    WHERE AssetId = @AssetID AND ImageId = @AWSAmiId'),
  ('Web50hwawstags', 'SELECT ''Name'' AS [Key], Name AS [Value] FROM tblAWSInstance WHERE AssetId = @AssetID AND Name IS NOT NULL'),
  ('Web50hwawshost', 'SELECT AwsHost AS [Host id], AvailabilityZone AS [Availability zone], Region FROM tblAWSInstance
    WHERE AssetId = @AssetID AND AwsHost = @AWSHostId'),
  ('Web50hwawsnetwork', 'SELECT n.PrivateIpAddress AS ipaddress, n.MacAddress AS [Mac Address], NULL AS switchassetid,
    NULL AS switchassetname, NULL AS Portname, NULL AS ifIndex, n.NetworkInterfaceId AS IfDescription, NULL AS ifName,
    NULL AS ifAlias, NULL AS LastSeen FROM tblAWSNetworkInterface n INNER JOIN tblAWSInstance i ON i.AwsInstanceId = n.AwsInstanceId
    WHERE i.AssetId = @AssetID ORDER BY n.NetworkInterfaceId'),
  ('Web50hwawsinterfaces', 'SELECT n.NetworkInterfaceId AS [Interface id], n.PrivateIpAddress AS [Private IP],
    n.PrivateDnsName AS [Private DNS], n.SubnetId AS Subnet, n.MacAddress AS [Mac address], n.Status,
    n.SourceDestCheck AS [Source-dest check], n.DeleteOnTermination AS [Delete on termination], n.AttachTime AS Attached,
    n.LastChanged AS [Last changed] FROM tblAWSNetworkInterface n INNER JOIN tblAWSInstance i ON i.AwsInstanceId = n.AwsInstanceId
    WHERE i.AssetId = @AssetID ORDER BY n.NetworkInterfaceId'),
  ('Web50hwawsvolumes', 'SELECT v.VolumeId AS [Volume id], v.VolumeType AS Type, v.Size, v.Encrypted, v.LastChanged AS [Last changed]
    FROM tblAWSVolume v INNER JOIN tblAWSInstance i ON i.AwsInstanceId = v.AwsInstanceId WHERE i.AssetId = @AssetID ORDER BY v.VolumeId');

-- SQL Server's delete cascades, as triggers: the rows that go with a deleted row, which the code leaves
-- to the database (it deletes only the row itself). A deleted asset takes its custom fields, groups, MAC
-- addresses, comments, documents, relations and scanned data along (its agent record the code unlinks
-- and keeps; the scanning server's targets stay when a server is deleted, as the code removes their
-- credential mappings after it).
CREATE TRIGGER tblAssets_delete AFTER DELETE ON tblAssets BEGIN
  DELETE FROM tblAssetCustom WHERE AssetID = OLD.AssetID; DELETE FROM tblAssetGroupLink WHERE AssetID = OLD.AssetID;
  DELETE FROM tblAssetMacAddress WHERE AssetID = OLD.AssetID; DELETE FROM tblAssetComments WHERE AssetID = OLD.AssetID;
  DELETE FROM tblAssetDocs WHERE AssetID = OLD.AssetID; DELETE FROM tblAssetUserRelations WHERE AssetID = OLD.AssetID;
  DELETE FROM tblAssetRelations WHERE ParentAssetID = OLD.AssetID OR ChildAssetID = OLD.AssetID;
  DELETE FROM tblSoftware WHERE AssetID = OLD.AssetID; DELETE FROM tblOperatingsystem WHERE AssetID = OLD.AssetID;
  DELETE FROM tblADComputers WHERE AssetID = OLD.AssetID; DELETE FROM tblLinuxSystem WHERE AssetID = OLD.AssetID;
  DELETE FROM tblMacOSInfo WHERE AssetID = OLD.AssetID; DELETE FROM tblComputersystem WHERE AssetID = OLD.AssetID;
  DELETE FROM tblCPlogoninfo WHERE AssetID = OLD.AssetID; DELETE FROM tblSNMPAssetMac WHERE AssetID = OLD.AssetID;
  DELETE FROM tblOIDKeys WHERE AssetID = OLD.AssetID; DELETE FROM tblErrors WHERE AssetID = OLD.AssetID;
  DELETE FROM tblDiskdrives WHERE AssetID = OLD.AssetID; DELETE FROM tblPhysicalMemory WHERE AssetID = OLD.AssetID;
  DELETE FROM tblSoundDevice WHERE AssetID = OLD.AssetID; DELETE FROM tblBaseBoard WHERE AssetID = OLD.AssetID;
  DELETE FROM tblVideoController WHERE AssetID = OLD.AssetID; DELETE FROM tblCDROMDrive WHERE AssetID = OLD.AssetID;
  DELETE FROM tblNetwork WHERE AssetID = OLD.AssetID; DELETE FROM tblSNMPInfo WHERE AssetID = OLD.AssetID;
  DELETE FROM tblVproAMT WHERE AssetID = OLD.AssetID; DELETE FROM tblcustdevprinter WHERE AssetID = OLD.AssetID;
  DELETE FROM tblLinuxNetworkDetection WHERE AssetID = OLD.AssetID; DELETE FROM tblMacNetwork WHERE AssetID = OLD.AssetID;
  DELETE FROM tblSqlServers WHERE AssetID = OLD.AssetID; DELETE FROM tblPowershellResults WHERE AssetId = OLD.AssetID;
  DELETE FROM tblVmwareGuest WHERE AssetID = OLD.AssetID; DELETE FROM tblVmwareInfo WHERE AssetID = OLD.AssetID;
  DELETE FROM tblVmwareVcenters WHERE AssetID = OLD.AssetID; DELETE FROM tblExchangeServer WHERE AssetId = OLD.AssetID;
  DELETE FROM tblCitrixPool WHERE AssetId = OLD.AssetID; DELETE FROM tblCitrixHost WHERE AssetId = OLD.AssetID;
  DELETE FROM tblCitrixGuest WHERE AssetId = OLD.AssetID; DELETE FROM tblIntuneDevice WHERE AssetId = OLD.AssetID;
  DELETE FROM tblAzureResourceGroup WHERE AssetId = OLD.AssetID; DELETE FROM tblAzureVirtualMachine WHERE AssetId = OLD.AssetID;
  DELETE FROM tblAWSContainer WHERE AssetId = OLD.AssetID; DELETE FROM tblAWSInstance WHERE AssetId = OLD.AssetID;
  DELETE FROM tblWarranty WHERE AssetId = OLD.AssetID; DELETE FROM tsysWarrantyQueue WHERE AssetID = OLD.AssetID;
  DELETE FROM tblPerformanceTargetAssets WHERE AssetID = OLD.AssetID; DELETE FROM tsysPackageScheduleAsset WHERE AssetID = OLD.AssetID;
  DELETE FROM tsysPackageLogs WHERE AssetID = OLD.AssetID; DELETE FROM htblticketasset WHERE assetid = OLD.AssetID;
END;
CREATE TRIGGER tblCitrixPool_delete AFTER DELETE ON tblCitrixPool BEGIN
  DELETE FROM tblCitrixNetwork WHERE PoolId = OLD.PoolId; DELETE FROM tblCitrixStorage WHERE PoolId = OLD.PoolId;
  DELETE FROM tblCitrixAppliance WHERE PoolId = OLD.PoolId;
END;
CREATE TRIGGER tblCitrixStorage_delete AFTER DELETE ON tblCitrixStorage BEGIN
  DELETE FROM tblCitrixVirtualDiskImage WHERE StorageId = OLD.StorageId;
  DELETE FROM tblCitrixPhysicalBlockDevice WHERE StorageId = OLD.StorageId;
END;
CREATE TRIGGER tblCitrixHost_delete AFTER DELETE ON tblCitrixHost BEGIN
  DELETE FROM tblCitrixPhysicalInterface WHERE HostId = OLD.HostId; DELETE FROM tblCitrixPhysicalBlockDevice WHERE HostId = OLD.HostId;
END;
CREATE TRIGGER tblCitrixGuest_delete AFTER DELETE ON tblCitrixGuest BEGIN
  DELETE FROM tblCitrixVirtualInterface WHERE GuestId = OLD.GuestId; DELETE FROM tblCitrixVirtualBlockDevice WHERE GuestId = OLD.GuestId;
END;
-- A resource group takes its virtual machines, disks, networks and security groups along; a virtual
-- machine its extensions and data disks (the code clears its network interfaces' link itself).
CREATE TRIGGER tblAzureResourceGroup_delete AFTER DELETE ON tblAzureResourceGroup BEGIN
  DELETE FROM tblAzureVirtualMachine WHERE AzureResourceGroupId = OLD.Id; DELETE FROM tblAzureDisk WHERE AzureResourceGroupId = OLD.Id;
  DELETE FROM tblAzureNetwork WHERE AzureResourceGroupId = OLD.Id;
  DELETE FROM tblAzureNetworkSecurityGroup WHERE AzureResourceGroupId = OLD.Id;
END;
CREATE TRIGGER tblAzureVirtualMachine_delete AFTER DELETE ON tblAzureVirtualMachine BEGIN
  DELETE FROM tblAzureExtension WHERE AzureVirtualMachineId = OLD.Id;
  DELETE FROM tblAzureVirtualMachineDataDisk WHERE AzureVirtualMachineId = OLD.Id;
END;
CREATE TRIGGER tblAzureDisk_delete AFTER DELETE ON tblAzureDisk BEGIN
  DELETE FROM tblAzureVirtualMachineDataDisk WHERE AzureDiskId = OLD.Id;
END;
CREATE TRIGGER tblAzureNetwork_delete AFTER DELETE ON tblAzureNetwork BEGIN
  DELETE FROM tblAzureSubnet WHERE AzureNetworkId = OLD.Id;
END;
CREATE TRIGGER tblAzureNetworkSecurityGroup_delete AFTER DELETE ON tblAzureNetworkSecurityGroup BEGIN
  DELETE FROM tblAzureSecurityRule WHERE AzureNetworkSecurityGroupId = OLD.Id;
END;
-- An AWS VPC (container) takes its instances, security groups and subnets along; an instance its
-- interfaces, volumes and security group links; a security group its permissions, with their IP ranges.
CREATE TRIGGER tblAWSContainer_delete AFTER DELETE ON tblAWSContainer BEGIN
  DELETE FROM tblAWSInstance WHERE AwsContainerId = OLD.AwsContainerId;
  DELETE FROM tblAWSSecurityGroup WHERE AwsContainerId = OLD.AwsContainerId;
  DELETE FROM tblAWSSubnet WHERE AwsContainerId = OLD.AwsContainerId;
END;
CREATE TRIGGER tblAWSInstance_delete AFTER DELETE ON tblAWSInstance BEGIN
  DELETE FROM tblAWSNetworkInterface WHERE AwsInstanceId = OLD.AwsInstanceId;
  DELETE FROM tblAWSVolume WHERE AwsInstanceId = OLD.AwsInstanceId;
  DELETE FROM tblAWSInstanceSecurityGroup WHERE AwsInstanceId = OLD.AwsInstanceId;
END;
CREATE TRIGGER tblAWSSecurityGroup_delete AFTER DELETE ON tblAWSSecurityGroup BEGIN
  DELETE FROM tblAWSSecurityGroupPermission WHERE AwsSecurityGroupId = OLD.AwsSecurityGroupId;
  DELETE FROM tblAWSInstanceSecurityGroup WHERE AwsSecurityGroupId = OLD.AwsSecurityGroupId;
END;
CREATE TRIGGER tblAWSSecurityGroupPermission_delete AFTER DELETE ON tblAWSSecurityGroupPermission BEGIN
  DELETE FROM tblAWSSecurityGroupPermissionIpRange WHERE AwsSecurityGroupPermissionId = OLD.AwsSecurityGroupPermissionId;
END;
CREATE TRIGGER tblAWSSubnet_delete AFTER DELETE ON tblAWSSubnet BEGIN
  DELETE FROM tblAWSSubnetIpv6CidrBlock WHERE AwsSubnetId = OLD.AwsSubnetId;
END;
-- Asset groups, asset types, relation types, OS and SQL Server licences, credentials, roles and the
-- dashboard's widgets and tabs.
CREATE TRIGGER tblAssetGroups_delete AFTER DELETE ON tblAssetGroups BEGIN
  DELETE FROM tblAssetGroupLink WHERE AssetGroupID = OLD.AssetGroupID;
  DELETE FROM tsysAssetGroupFilter WHERE AssetGroupID = OLD.AssetGroupID;
END;
CREATE TRIGGER tsysAssetTypes_delete AFTER DELETE ON tsysAssetTypes BEGIN
  DELETE FROM tsysAssetTypeExclude WHERE AssetType = OLD.AssetType;
END;
CREATE TRIGGER tsysAssetRelationTypes_delete AFTER DELETE ON tsysAssetRelationTypes BEGIN
  DELETE FROM htblshownclientrelations WHERE RelationTypeID = OLD.RelationTypeID;
END;
CREATE TRIGGER tblOsLicenses_delete AFTER DELETE ON tblOsLicenses BEGIN
  DELETE FROM tblOssubLicenses WHERE OSLicenseidID = OLD.OSLicenseidID;
  DELETE FROM tblOSSublicensesOrders WHERE OSLicenseidID = OLD.OSLicenseidID;
  DELETE FROM tblOSSublicenseDocs WHERE OSLicenseidID = OLD.OSLicenseidID;
END;
CREATE TRIGGER tblSqlLicenses_delete AFTER DELETE ON tblSqlLicenses BEGIN
  DELETE FROM tblSqlLicensesOrders WHERE LicenseID = OLD.LicenseID; DELETE FROM tblSqlLicensesServerOrders WHERE LicenseID = OLD.LicenseID;
  DELETE FROM tblSqlLicenseDocs WHERE LicenseID = OLD.LicenseID; DELETE FROM tblSqlSubServers WHERE LicenseID = OLD.LicenseID;
END;
CREATE TRIGGER tsysCredentials_delete AFTER DELETE ON tsysCredentials BEGIN
  DELETE FROM tsysCredentialMapping WHERE CredID = OLD.CredID; DELETE FROM tsysO365ScanningTargetCredential WHERE CredId = OLD.CredID;
END;
CREATE TRIGGER tsysRoles_delete AFTER DELETE ON tsysRoles BEGIN
  DELETE FROM tsysRolePermissions WHERE RoleID = OLD.Roleid; DELETE FROM tsysRoleMembers WHERE RoleID = OLD.Roleid;
END;
CREATE TRIGGER tsysWebControls_delete AFTER DELETE ON tsysWebControls BEGIN
  DELETE FROM tsysWebTabControls WHERE ControlID = OLD.ControlID;
END;
CREATE TRIGGER tsysWebTabs_delete AFTER DELETE ON tsysWebTabs BEGIN
  DELETE FROM tsysWebTabControls WHERE TabID = OLD.TabID;
END;
-- Help desk: e-mail accounts take their aliases, e-mail templates their ticket types, states, priorities
-- and attachments, dispatching rules their conditions, actions and tasks (with the tasks' agents and
-- teams), closing rules their types and states, SLAs their types, priorities, sources, users,
-- companies and departments, ticket types, states, priorities, sources, custom fields and teams the
-- rows that name them, events their agents, ticket filters their items; each item its texts in the
-- other languages (the *Lang tables).
CREATE TRIGGER htblemailaccounts_delete AFTER DELETE ON htblemailaccounts BEGIN
  DELETE FROM htblemailaccountaliases WHERE accountid = OLD.accountid; DELETE FROM htblemailaccountsLang WHERE accountid = OLD.accountid;
END;
CREATE TRIGGER htblemailtemplates_delete AFTER DELETE ON htblemailtemplates BEGIN
  DELETE FROM htblemailtemplatestickettypes WHERE templateid = OLD.templateid;
  DELETE FROM htblemailtemplatesticketstates WHERE templateid = OLD.templateid;
  DELETE FROM htblemailtemplatespriorities WHERE templateid = OLD.templateid;
  DELETE FROM htblemailtemplatesattachements WHERE templateid = OLD.templateid;
  DELETE FROM htblemailtemplatesLang WHERE templateid = OLD.templateid;
END;
CREATE TRIGGER htblspecialrules_delete AFTER DELETE ON htblspecialrules BEGIN
  DELETE FROM htblspecialrulesconditions WHERE ruleid = OLD.ruleid; DELETE FROM htblspecialrulesactions WHERE ruleid = OLD.ruleid;
  DELETE FROM htblspecialrulestasks WHERE ruleid = OLD.ruleid; DELETE FROM htblspecialrulesLang WHERE ruleid = OLD.ruleid;
END;
CREATE TRIGGER htblspecialrulestasks_delete AFTER DELETE ON htblspecialrulestasks BEGIN
  DELETE FROM htblspecialrulestaskagents WHERE ruletaskid = OLD.ruletaskid;
  DELETE FROM htblspecialrulestaskteams WHERE ruletaskid = OLD.ruletaskid;
END;
CREATE TRIGGER htblautomaticclose_delete AFTER DELETE ON htblautomaticclose BEGIN
  DELETE FROM htblautomaticclosetickettypes WHERE autocloseid = OLD.autocloseid;
  DELETE FROM htblautomaticcloseticketstates WHERE autocloseid = OLD.autocloseid;
  DELETE FROM htblautomaticcloseLang WHERE autocloseid = OLD.autocloseid;
END;
CREATE TRIGGER htblsla_delete AFTER DELETE ON htblsla BEGIN
  DELETE FROM htblslatickettypes WHERE slaid = OLD.slaid; DELETE FROM htblslapriorities WHERE slaid = OLD.slaid;
  DELETE FROM htblslasource WHERE slaid = OLD.slaid; DELETE FROM htblslausers WHERE slaid = OLD.slaid;
  DELETE FROM htblslacompanies WHERE slaid = OLD.slaid; DELETE FROM htblsladepartments WHERE slaid = OLD.slaid;
END;
CREATE TRIGGER htbltickettypes_delete AFTER DELETE ON htbltickettypes BEGIN
  DELETE FROM htbltickettypeteams WHERE tickettypeid = OLD.tickettypeid;
  DELETE FROM htbltickettypecustomfield WHERE tickettypeid = OLD.tickettypeid;
  DELETE FROM htblslatickettypes WHERE tickettypeid = OLD.tickettypeid;
  DELETE FROM htblemailtemplatestickettypes WHERE tickettypeid = OLD.tickettypeid;
  DELETE FROM htblautomaticclosetickettypes WHERE tickettypeid = OLD.tickettypeid;
  DELETE FROM htbltickettypesLang WHERE tickettypeid = OLD.tickettypeid;
END;
CREATE TRIGGER htblticketstates_delete AFTER DELETE ON htblticketstates BEGIN
  DELETE FROM htblemailtemplatesticketstates WHERE ticketstateid = OLD.ticketstateid;
  DELETE FROM htblautomaticcloseticketstates WHERE ticketstateid = OLD.ticketstateid;
  DELETE FROM htblticketstatesLang WHERE ticketstateid = OLD.ticketstateid;
END;
CREATE TRIGGER htblpriorities_delete AFTER DELETE ON htblpriorities BEGIN
  DELETE FROM htblemailtemplatespriorities WHERE priority = OLD.priority; DELETE FROM htblslapriorities WHERE priority = OLD.priority;
  DELETE FROM htblprioritiesLang WHERE priority = OLD.priority;
END;
CREATE TRIGGER htblsource_delete AFTER DELETE ON htblsource BEGIN
  DELETE FROM htblslasource WHERE sourceid = OLD.sourceid; DELETE FROM htblsourceLang WHERE sourceid = OLD.sourceid;
END;
CREATE TRIGGER htblcustomfields_delete AFTER DELETE ON htblcustomfields BEGIN
  DELETE FROM htblcustomfieldvalues WHERE fieldid = OLD.fieldid; DELETE FROM htbltickettypecustomfield WHERE fieldid = OLD.fieldid;
  DELETE FROM htblticketcustomfield WHERE fieldid = OLD.fieldid; DELETE FROM htblcustomfieldsLang WHERE fieldid = OLD.fieldid;
END;
-- A ticket type's custom field takes the links that nest it under another field's value.
CREATE TRIGGER htbltickettypecustomfield_delete AFTER DELETE ON htbltickettypecustomfield BEGIN
  DELETE FROM htblcustomfieldvaluelinks WHERE fieldid = OLD.tickettypecustomfieldid;
END;
CREATE TRIGGER htblteams_delete AFTER DELETE ON htblteams BEGIN
  DELETE FROM htblagentteam WHERE teamid = OLD.teamid; DELETE FROM htbltickettypeteams WHERE teamid = OLD.teamid;
  DELETE FROM htblknowledgebasecategoriesteams WHERE teamid = OLD.teamid;
  DELETE FROM htblspecialrulestaskteams WHERE teamid = OLD.teamid; DELETE FROM htblteamsLang WHERE teamid = OLD.teamid;
END;
CREATE TRIGGER htblscheduletypes_delete AFTER DELETE ON htblscheduletypes BEGIN
  DELETE FROM htblscheduletypesLang WHERE typeid = OLD.typeid;
END;
CREATE TRIGGER htblschedule_delete AFTER DELETE ON htblschedule BEGIN
  DELETE FROM htblscheduleagents WHERE scheduleid = OLD.scheduleid;
END;
CREATE TRIGGER htbltemplates_delete AFTER DELETE ON htbltemplates BEGIN
  DELETE FROM htbltemplatesLang WHERE templateid = OLD.templateid;
END;
CREATE TRIGGER htblnews_delete AFTER DELETE ON htblnews BEGIN DELETE FROM htblnewsLang WHERE newsid = OLD.newsid; END;
CREATE TRIGGER htblreports_delete AFTER DELETE ON htblreports BEGIN DELETE FROM htblreportsLang WHERE reportid = OLD.reportid; END;
CREATE TRIGGER htblcustomticketfilters_delete AFTER DELETE ON htblcustomticketfilters BEGIN
  DELETE FROM htblcustomticketfilteritems WHERE filterid = OLD.filterid;
END;
-- A ticket's custom field values and assets, a user's e-mail verification, SLA memberships, saved
-- filters and ticket summary settings, an agent's events, task assignments and assignment exclusions
-- (beside the rows the triggers above already take).
CREATE TRIGGER htblticket_delete_rows AFTER DELETE ON htblticket BEGIN
  DELETE FROM htblticketcustomfield WHERE ticketid = OLD.ticketid; DELETE FROM htblticketasset WHERE ticketid = OLD.ticketid;
END;
CREATE TRIGGER htblusers_delete_rows AFTER DELETE ON htblusers BEGIN
  DELETE FROM htblemailverification WHERE userid = OLD.userid; DELETE FROM htblslausers WHERE userid = OLD.userid;
  DELETE FROM htblsavedcustomfilters WHERE userid = OLD.userid; DELETE FROM htblcustomticketfilters WHERE userid = OLD.userid;
  DELETE FROM htblticketssummary WHERE userid = OLD.userid;
END;
CREATE TRIGGER htblagents_delete_rows AFTER DELETE ON htblagents BEGIN
  DELETE FROM htblscheduleagents WHERE agentid = OLD.agentid; DELETE FROM htblspecialrulestaskagents WHERE agentid = OLD.agentid;
  DELETE FROM htblassignexclusions WHERE agentid = OLD.agentid;
END;

-- The keys that the code's duplicate checks rely on (a second row is refused with Compact's 25016):
-- a workgroup, domain, OU filter and site filter once per scanning server, an IP address excluded once
-- per server, an event source and ID ignored once, an IP location's name once.
CREATE UNIQUE INDEX tsysASWorkgroupsUnique ON tsysASWorkgroups (Servername, Workgroup);
CREATE UNIQUE INDEX tsysASDomainsUnique ON tsysASDomains (Servername, Domainname);
CREATE UNIQUE INDEX tsysASOUUnique ON tsysASOU (Servername, OU);
CREATE UNIQUE INDEX tsysASSitesUnique ON tsysASSites (Servername, Sitename, NetbiosName);
CREATE UNIQUE INDEX tsysIPExcludeUnique ON tsysIPExclude (Servername, IPaddress);
CREATE UNIQUE INDEX tsyseventignoreUnique ON tsyseventignore (Sourcename, Eventcode);
CREATE UNIQUE INDEX tsysIPLocationsUnique ON tsysIPLocations (IPLocation);

-- The asset types the code names by number: an AWS VPC (76) and an EC2 instance (78).
INSERT OR IGNORE INTO tsysAssetTypes (AssetType, AssetTypename, AssetTypeIcon10, AssetTypeIcon16, AssetTypeIcon48)
  VALUES (76, 'AWS VPC', 'aws_vpc10.png', 'aws_vpc16.png', 'aws_vpc48.png'),
  (78, 'AWS EC2 instance', 'aws_instance10.png', 'aws_instance16.png', 'aws_instance48.png');
