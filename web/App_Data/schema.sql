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

-- The configuration log that every configuration change writes (LoggingController.InsertLogItem).
CREATE TABLE IF NOT EXISTS tblConfigLog (actionid INTEGER, description TEXT COLLATE NOCASE,
  oldvalue TEXT COLLATE NOCASE, newvalue TEXT COLLATE NOCASE, userid INTEGER, date DATETIME,
  displayname TEXT COLLATE NOCASE);

-- Product keys, relation types, asset types and SNMP mapping, asset page options (issue 21).
CREATE TABLE TsysSerials (Product TEXT COLLATE NOCASE PRIMARY KEY, Regkey TEXT COLLATE NOCASE,
  Value TEXT COLLATE NOCASE, SerialID INTEGER, Enabled BIT DEFAULT 1, Variations BIT DEFAULT 0);
CREATE TABLE tsysAssetRelationTypes (RelationTypeID INTEGER PRIMARY KEY, Name TEXT COLLATE NOCASE,
  ReverseName TEXT COLLATE NOCASE, Standard INTEGER DEFAULT 0, RelationTypeIcon10 TEXT COLLATE NOCASE,
  RelationTypeIcon16 TEXT COLLATE NOCASE);
INSERT INTO tsysAssetRelationTypes VALUES (1, 'Connected to', 'Connected to', 1, 'connected10.png', 'connected16.png');
CREATE TABLE tblAssetRelations (RelationID INTEGER PRIMARY KEY AUTOINCREMENT, Type INTEGER);
CREATE TABLE tblAssetUserRelations (RelationID INTEGER PRIMARY KEY AUTOINCREMENT, Type INTEGER);
CREATE TABLE IF NOT EXISTS tsysAssetTypes (AssetType INTEGER PRIMARY KEY, AssetTypeIcon10 TEXT COLLATE NOCASE);
ALTER TABLE tsysAssetTypes ADD COLUMN AssetTypename TEXT COLLATE NOCASE;
ALTER TABLE tsysAssetTypes ADD COLUMN AssetTypeIcon16 TEXT COLLATE NOCASE;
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
  WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 20) SELECT 'Custom' || i, 'Custom' || i FROM n;
CREATE TABLE IF NOT EXISTS tblAssetGroups (AssetGroupID INTEGER PRIMARY KEY AUTOINCREMENT, AssetGroup TEXT COLLATE NOCASE);
ALTER TABLE tblAssetGroups ADD COLUMN Builtin BIT DEFAULT 0;
ALTER TABLE tblAssetGroups ADD COLUMN Dynamic BIT DEFAULT 0;
CREATE UNIQUE INDEX tblAssetGroups_AssetGroup ON tblAssetGroups (AssetGroup);
INSERT OR IGNORE INTO tblAssetGroups (AssetGroupID, AssetGroup, Builtin, Dynamic) VALUES (1, 'Servers', 1, 0);
CREATE TABLE tblAssetGroupLink (AssetID INTEGER, AssetGroupID INTEGER);
CREATE TABLE tsysAssetGroupFilter (FilterID INTEGER PRIMARY KEY AUTOINCREMENT, AssetGroupID INTEGER,
  Compare INTEGER, Operator INTEGER, CompareValue TEXT COLLATE NOCASE, VersionCompareValue TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysIPLocations (LocationID INTEGER PRIMARY KEY AUTOINCREMENT, StartIP BIGINT,
  EndIP BIGINT, IPLocation TEXT COLLATE NOCASE, Realstart TEXT COLLATE NOCASE, Realend TEXT COLLATE NOCASE,
  PackageShare TEXT COLLATE NOCASE, ShareUsername TEXT COLLATE NOCASE, SharePassword TEXT COLLATE NOCASE,
  ShareKeyHash INTEGER);
ALTER TABLE tblAssets ADD COLUMN IPNumeric BIGINT;
ALTER TABLE tblAssets ADD COLUMN LocationID INTEGER;
CREATE TABLE tbldomainroles (Domainrole INTEGER PRIMARY KEY, Domainrolename TEXT COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS tsysOS (OSCode TEXT COLLATE NOCASE, OSName TEXT COLLATE NOCASE, SortOrder INTEGER);
CREATE TABLE tsysChassisTypes (ChassisType INTEGER PRIMARY KEY, Chassisname TEXT COLLATE NOCASE);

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
