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
  EndIP TEXT COLLATE NOCASE, IPLocation TEXT COLLATE NOCASE, Realstart BIGINT, Realend BIGINT,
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
CREATE TABLE IF NOT EXISTS htblticketcustomfield (ticketid INTEGER, fieldid INTEGER, value TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS htblsla (slaid INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS htblslatickettypes (slaid INTEGER, tickettypeid INTEGER);
CREATE TABLE IF NOT EXISTS htblslapriorities (slaid INTEGER, priority INTEGER);
CREATE TABLE IF NOT EXISTS htblslasource (slaid INTEGER, sourceid INTEGER);
CREATE TABLE IF NOT EXISTS htblcustomticketfilteritems (filterid INTEGER, type INTEGER, itemid INTEGER);
CREATE TABLE IF NOT EXISTS htblassignexclusions (agentid INTEGER, typeid INTEGER, type INTEGER);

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

-- The configuration log that every configuration change writes (LoggingController.InsertLogItem).
CREATE TABLE IF NOT EXISTS tblConfigLog (actionid INTEGER, description TEXT COLLATE NOCASE,
  oldvalue TEXT COLLATE NOCASE, newvalue TEXT COLLATE NOCASE, userid INTEGER, date DATETIME,
  displayname TEXT COLLATE NOCASE);

-- Help desk tickets (issue 17): tickets with their notes, history, subscribers, teams and users,
-- the help desk shortcuts and the first-run flag. A deleted ticket takes its rows along.
ALTER TABLE tsysconfig ADD COLUMN Firstrun BIT DEFAULT 0;
-- htblticket and htblnotes come from issue 13's block (created if not there yet).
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

-- Help desk users, teams and web users (issue 14): team names and colours, user roles and their
-- members, and the columns the users' and agents' jobs read and write.
ALTER TABLE htblteams ADD COLUMN teamname TEXT COLLATE NOCASE;
ALTER TABLE htblteams ADD COLUMN color TEXT COLLATE NOCASE;
UPDATE htblteams SET teamname = team;
ALTER TABLE tsysRoles ADD COLUMN name TEXT COLLATE NOCASE;
UPDATE tsysRoles SET name = Rolename;
CREATE TABLE tsysRoleMembers (MemberID INTEGER PRIMARY KEY AUTOINCREMENT, RoleID INTEGER, Member TEXT COLLATE NOCASE);

-- Scanning configuration (issue 18): the scanning servers' settings (database server page), the update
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
  EveryX INTEGER, Enabled BIT DEFAULT 1, Description TEXT COLLATE NOCASE, ScanNow BIT DEFAULT 0);
ALTER TABLE tsysAssetTypes ADD COLUMN AssetTypeIcon16 TEXT COLLATE NOCASE;
CREATE TABLE tsysIPExclude (Servername TEXT COLLATE NOCASE, IPaddress TEXT COLLATE NOCASE, Comment TEXT COLLATE NOCASE);
CREATE TABLE TsysDonotscan (AssetName TEXT COLLATE NOCASE, Comment TEXT COLLATE NOCASE, ServerName TEXT COLLATE NOCASE);
CREATE TABLE tsysAssetTypeExclude (AssetType INTEGER, ServerName TEXT COLLATE NOCASE, Comment TEXT COLLATE NOCASE);
CREATE TABLE tsysDomainExclude (ServerName TEXT COLLATE NOCASE, DomainName TEXT COLLATE NOCASE, Comment TEXT COLLATE NOCASE);
CREATE TABLE tsyseventignore (Sourcename TEXT COLLATE NOCASE, Eventcode INTEGER, Comment TEXT COLLATE NOCASE);
-- Scanning targets in the cloud and the scanning credentials (issue 19; with the rest of issue 18): the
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
CREATE TABLE tsysCredentials (CredID INTEGER PRIMARY KEY AUTOINCREMENT, Credname TEXT COLLATE NOCASE,
  Username TEXT COLLATE NOCASE, Password TEXT COLLATE NOCASE, Blank BIT DEFAULT 0, CredType INTEGER, KeyHash INTEGER,
  IsGlobal BIT DEFAULT 0, ApplicationId TEXT COLLATE NOCASE);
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
