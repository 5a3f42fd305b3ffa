/*
 * Runs a first-run setup page. On a first display it reads the scanning server's row, fills the
 * caller's ref variables and builds the credential forms and an update-check script. On postback
 * it reads the posted form and writes credentials, scan schedules, cloud scan targets, IP ranges,
 * a license key and the user's date format to the database. The caller passes its page fields by
 * ref, so the values set here are what the page renders, and the field names in the credential
 * list must match the names the postback reads back from the request. The postback is one long
 * sequence: most steps swallow their own errors, while a few let an exception end the save before
 * TsysConfig is marked done. ToNumeric packs an IPv4 address into a sortable number for the range
 * overlap checks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using GARTATRO;
using GARTATRO.CF;
using GARTATRO.Models.AWS;
using GARTATRO.Models.Azure;
using GARTATRO.Models.Intune;
using GARTATRO.Models.Office365;
using GARTATRO.Models;

namespace GARTATRO.WS
{
    /// <summary>
    /// Static holder for the wizard logic with no fields of its own. Everything it reads or writes
    /// goes through the caller's ref variables, the request, the session, application state, the
    /// cache and the database.
    /// </summary>
    public static class Wizard
    {
        /// <summary>
        /// Every call overwrites the server values, is64bit and the interface table before the
        /// postback check, so the caller sees fresh values on both paths. The credentials list and
        /// lblDomain are set only on a first display, and on postback credentials keeps whatever
        /// the caller passed in. ServerName, DNSDomainName, NetbiosName and IsDomain read here
        /// decide which schedule, domain, workgroup and server rows the postback writes.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref string ServerName, ref string DNSDomainName, ref string NetbiosName, ref bool IsDomain, ref string Currentuser, Label lblDomain, CheckBox ScanDom, ref DataTable TsysInitialNetworkInterfaces, ref List<FirstrunCredential> credentials, ref bool is64bit)
        {
            // The handler is cast to Page, so this must run while a Web Forms page handles the
            // request, and any other handler makes the cast throw. page serves IsPostBack and
            // script registration, and context serves the posted form, the session and application
            // state.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // The as cast leaves lic null when the cache holds no License. It is read only in the
            // first-run script branch, where a null value throws on Status.
            License lic = Controllers.CacheController.GetFromCache(Enums.CacheItem.License) as License;
            // The EditConfiguration check is made before any query in this method runs.
            User.Current().CheckRoleRedirect(Enums.Permission.EditConfiguration);

            // Every call needs at least one row in tsysASServers. With none, Rows[0] throws before
            // anything else is read.
            DataTable dt = DB.ExecuteDataset("SELECT TOP 1 * FROM tsysASServers");
            ServerName = dt.Rows[0]["Servername"].ToString();
            DNSDomainName = dt.Rows[0]["DNSName"].ToString();
            NetbiosName = dt.Rows[0]["DomainName"].ToString();
            // The bool casts here and for is64bit throw when the column holds NULL.
            IsDomain = (bool) dt.Rows[0]["IsDomain"];
            Currentuser = dt.Rows[0]["Currentuser"].ToString();
            // startip and endip are the server's current scan range. The IP range step compares
            // posted ranges with them to decide whether the server row is changed.
            string startip = dt.Rows[0]["startIP"].ToString();
            string endip = dt.Rows[0]["endIP"].ToString();
            is64bit = (bool) dt.Rows[0]["is64bit"];
            // sqlserver is true only when the cached IIS version text, lowercased, equals "iis
            // server", and a null cache entry makes ToString throw. sqlserver and oleDB are used
            // only to choose "0" or "1" for the wserver and sqlv values of the update script.
            bool sqlserver = Controllers.CacheController.GetFromCache(Enums.CacheItem.IISVersion).ToString().ToLower() == "iis server";
            // The application value is unboxed to bool, so it must be set before this page runs. A
            // null value throws here.
            bool oleDB = (bool) HttpContext.Current.Application["IsSqlServer"];

            // The interface table is reloaded on every request. On postback the save reads the
            // same table again to build the per-interface field names it looks up.
            TsysInitialNetworkInterfaces = DB.ExecuteDataset("SELECT * FROM tsysInitialNetworkInterfaces");

            // A first display builds the script, the domain label and the credential forms. A
            // postback skips all of that and saves the posted form.
            if (!page.IsPostBack)
            {
                bool firstrun;
                // A value that does not parse as a boolean leaves firstrun false, and the
                // update-check script is not registered.
                Boolean.TryParse(DB.ExecuteDataset("SELECT TOP 1 Firstrun FROM TsysConfig").Rows[0]["Firstrun"].ToString(), out firstrun);

                // The update-check script is registered only while TsysConfig still has Firstrun
                // set, and it stays set until a postback reaches its end.
                if(firstrun)
                {
                    // Each value is URL-encoded for the query string, then escaped again for the
                    // single-quoted JavaScript string it is placed in.
                    string state = HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(lic.Status.ToString()));
                    string type = HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(lic.Edition.ToString()));
                    // A missing order reference, orderer or .NET version is sent as an empty
                    // value, not as null.
                    string orderref = HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(lic.OrderReference ?? ""));
                    string os = HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(Environment.OSVersion.ToString()));
                    string dotnet = HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(General.GetLatestDotNetVersion() ?? ""));
                    string orderedby = HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(lic.Orderedby ?? ""));
                    // The script is built as text: a jQuery ajax GET with dataType jsonp and the
                    // fixed callback name "callback". jQuery fills the trailing "callback=?" with
                    // that name.
                    string executableName = "$.ajax( { type:'Get'";
                    executableName += ", dataType: 'jsonp'";
                    executableName += ", jsonpCallback: 'callback'";
                    executableName += ",url:'" + Utils.ApiUrl("https://update.example/") + "updatejson.aspx?state=" + state + "&type=" + type + "&orderedby=" + orderedby + "&orderref=" + orderref + "&assetstate=" + HttpUtility.JavaScriptStringEncode(User.Current().AssetState) + "&ver=" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Application["webversion"].ToString()) + "&wserver=" + (sqlserver ? "0" : "1") + "&sqlv=" + (oleDB ? "0" : "1") + "&OS=" + os + "&dnet=" + dotnet + "&trversion=2";
                    executableName += "&callback=?' })";
                    // With addScriptTags true, the text is wrapped in script tags. Because of the
                    // key "script" with the page type, a second registration under that key on the
                    // same page is ignored.
                    page.ClientScript.RegisterStartupScript(page.GetType(), "script", executableName, true);
                }

                // The label holds markup and names the DNS domain only when the server is in a
                // domain.
                if (IsDomain)
                    lblDomain.Text = "Enable scanning for <strong>" + DNSDomainName + "</strong>? (recommended)";
                else
                    lblDomain.Text = "Enable Workgroup scanning? (recommended)";
                // Tracker.SetValue gets a fixed key and the value "1" on every first display, not
                // only while Firstrun is set.
                Tracker.SetValue("Inno Setup CodeFile: WI", "1");

                // Ten credential forms are built, numbered 3 to 12. The second argument of each
                // field, such as "WinUsername" or "AzureSubId", is the form name the postback
                // reads from the request, so renaming one here without its Request lookup loses
                // that value. The Windows user value comes from the server row: in a domain with
                // NetbiosName "CORP" it is "CORP\Administrator"; outside a domain it is
                // Currentuser, or ".\Administrator" when Currentuser is empty.
                credentials = new List<FirstrunCredential>
                {
                    new FirstrunCredential
                    (
                        3,
                        Enums.CredentialType.Windows,
                        "<strong>Administrative credentials</strong> are needed to scan your <strong>computers</strong>.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("Windows", "Windows16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("Username", "WinUsername", "Username", false, IsDomain ? (NetbiosName + "\\Administrator") : (string.IsNullOrEmpty(Currentuser) ? @".\Administrator" : Currentuser), " windowslogin usernamecheck medium"),
                            new FirstrunCredentialField("Password", "WinPass", "Password", true, "", " medium")
                        }
                    ),
                    new FirstrunCredential
                    (
                        4,
                        Enums.CredentialType.SNMP,
                        "Ralvorix needs an <strong>SNMP community</strong> to scan network devices.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("SNMP v1/v2", "snmp16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("Community", "SNMPcom", "", false, "public", " required medium")
                        }
                    ),
                    new FirstrunCredential
                    (
                        5,
                        Enums.CredentialType.SSH,
                        "Ralvorix needs an <strong>SSH credential</strong> to scan Linux & Mac computers.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("Linux", "linux16.png"),
                            new FirstrunCredentialTitle("Apple Mac", "applemac16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("SSH Username", "SSHUsername", "SSH Username", false, "root", " medium"),
                            new FirstrunCredentialField("Password", "SSHPass", "Password", true, "", " medium"),
                        }
                    ),
                    new FirstrunCredential
                    (
                        6,
                        Enums.CredentialType.VMware,
                        "Ralvorix needs a <strong>credential</strong> to scan your <strong>VMware ESXi</strong> servers.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("VMware ESXi", "vmware16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("Username", "VMwareUsername", "Username", false, "root", " medium"),
                            new FirstrunCredentialField("Password", "VMwarePass", "Password", true, "", " medium"),
                        }
                    ),
                    new FirstrunCredential
                    (
                        7,
                        Enums.CredentialType.VCenter,
                        "Ralvorix needs a <strong>credential</strong> to scan your <strong>VMware vCenter</strong> servers.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("VMware vCenter", "vcenter16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("Username", "VCenterUsername", "Username", false, "administrator@vsphere.local", " medium"),
                            new FirstrunCredentialField("Password", "VCenterPass", "Password", true, "", " medium"),
                        }
                    ),
                    new FirstrunCredential
                    (
                        8,
                        Enums.CredentialType.Citrix,
                        "Ralvorix needs a <strong>credential</strong> to scan your <strong>Citrix XenServers</strong>.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("Citrix XenServer", "citrix16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("Username", "CitrixUsername", "User", false, "root", " medium"),
                            new FirstrunCredentialField("Password", "CitrixPass", "Password", true, "", " medium"),
                        }
                    ),
                    new FirstrunCredential
                    (
                        9,
                        Enums.CredentialType.Office365,
                        "Ralvorix needs a <strong>credential</strong> to scan your <strong>Office 365</strong> environment.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("Office 365 Scanning", "office365_16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("Username", "Office365Username", "Username", false, "", " medium"),
                            new FirstrunCredentialField("Password", "Office365Pass", "Password", true, "", " medium"),
                        }
                    ),
                    new FirstrunCredential
                    (
                        10,
                        Enums.CredentialType.AWS,
                        "Ralvorix needs a <strong>credential</strong> to scan your <strong>AWS</strong>.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("AWS Scanning", "aws16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("Access Key", "AwsUsername", "Access Key", false, "", " medium"),
                            new FirstrunCredentialField("Secret Key", "AwsPass", "Secret Key", true, "", " medium"),
                        }
                    ),
                    new FirstrunCredential
                    (
                        11,
                        Enums.CredentialType.Azure,
                        "Ralvorix needs a <strong>credential</strong> to scan your <strong>Azure</strong>.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("Azure Scanning", "azure16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("Directory ID", "AzureDirectoryId", "Directory ID", false, "", " medium"),
                            new FirstrunCredentialField("Application ID", "AzureAppId", "Application ID", false, "", " medium"),
                            new FirstrunCredentialField("Application Password", "AzureAppSecret", "Application Password", true, "", " medium"),
                            new FirstrunCredentialField("Subscription ID", "AzureSubId", "Subscription ID", false, "", " medium"),
                        }
                    ),
                    new FirstrunCredential
                    (
                        12,
                        Enums.CredentialType.Intune,
                        "Ralvorix needs a <strong>credential</strong> to scan your <strong>Intune devices</strong>.",
                        new List<FirstrunCredentialTitle>
                        {
                            new FirstrunCredentialTitle("Intune Scanning", "intune16.png"),
                        },
                        new List<FirstrunCredentialField>
                        {
                            new FirstrunCredentialField("Username", "IntuneUsername", "Username", false, "", " medium"),
                            new FirstrunCredentialField("Password", "IntunePassword", "Password", true, "", " medium"),
                            new FirstrunCredentialField("Application ID", "IntuneAppId", "Application ID", false, "", " medium")
                        }
                    )
                };
                
            }
            else
            {
                // The encoder and the key hash come from the same application object on each
                // postback. Every secret below goes through this encoder. Every credential write
                // stores this hash, or DBNull when hash has no value.
                PasswordEncryption ed = ((CredentialEncryption)context.Application["CredentialEncryption"]).CredentialEncryptionAlgorithm;
                int? hash = ((CredentialEncryption)context.Application["CredentialEncryption"]).credentialEncryptionHash;

                //save credentials
                string WinUser = context.Request["WinUsername"] ?? "";

                // A user name with no backslash and no "@" is qualified. It gets the DNS domain
                // when the server is in a domain and "." for the local machine otherwise, so
                // "admin" becomes "corp.local\admin" or ".\admin".
                if (WinUser.Split('\\').Length < 2 && !WinUser.Contains("@"))
                {
                    // ralvorixuser
                    WinUser = (IsDomain ? DNSDomainName : ".") + "\\" + WinUser;
                }

                // A missing or empty password stores an empty string, so the Windows row is
                // written with no password instead of keeping its old one.
                string WinPass = "";
                if (context.Request["WinPass"] != "" && context.Request["WinPass"] != null)
                    WinPass = ed.EncodePassword(context.Request["WinPass"]);
                

                // Browsers post a checkbox as "on" only when it is checked, so an absent field
                // counts as unchecked.
                bool WinSkip = (context.Request["chkWinskip"] == "on");

                // The SNMP community is encoded with no empty check, unlike the passwords below.
                // What happens on a missing field depends on EncodePassword.
                string SNMP = ed.EncodePassword(context.Request["SNMPcom"]);
                // SSHUser stays null when the field is absent. The SSH row is then not updated at
                // all, whatever password was posted.
                string SSHUser = context.Request["SSHUsername"];
                string SSHPass = "";
                if (context.Request["SSHPass"] != "" && context.Request["SSHPass"] != null)
                    SSHPass = ed.EncodePassword(context.Request["SSHPass"]);

                // VMwareUser follows the same rule: a null or empty name skips the VMware update.
                string VMwareUser = context.Request["VMwareUsername"];
                string VMwarePass = "";
                if (context.Request["VMwarePass"] != "" && context.Request["VMwarePass"] != null)
                    VMwarePass = ed.EncodePassword(context.Request["VMwarePass"]);

                // AdScan serves two branches below: domain scanning when IsDomain is set and
                // workgroup scanning otherwise. IpScan gates the whole IP range step.
                bool AdScan = context.Request["ScanDom"] != null && context.Request["ScanDom"] == "on";
                bool IpScan = context.Request["cbScanIP"] != null && context.Request["cbScanIP"] == "on";

                // The license key is read here but used only after the IP range step. A failure in
                // that step therefore also skips the license.
                string license = context.Request["license"];

                //enabled warranty scanning 
                bool enablewarranty = true; // always enabled warranty scanning

                //vcenter
                string VCenterUser = context.Request["VCenterUsername"] ?? "";
                // Cloud secrets follow one pattern: an empty or missing field stores "" and a
                // filled one is encoded. The user names default to "" so the IsNullOrEmpty checks
                // below skip those rows.
                string VCenterPass = !string.IsNullOrEmpty(context.Request["VCenterPass"]) ? ed.EncodePassword(context.Request["VCenterPass"]) : "";

                //citrix
                string CitrixUser = context.Request["CitrixUsername"] ?? "";
                string CitrixPass = !string.IsNullOrEmpty(context.Request["CitrixPass"]) ? ed.EncodePassword(context.Request["CitrixPass"]) : "";

                //aws
                var awsUser = context.Request["AwsUsername"] ?? "";
                // awsRegionId is -1 when no region was posted, and the region step below runs only
                // for ids above -1.
                var awsPass = !string.IsNullOrEmpty(context.Request["AwsPass"]) ? ed.EncodePassword(context.Request["AwsPass"]) : "";
                // int.Parse throws on a value that is not a number. No try block is around this
                // line, so the whole save stops.
                var awsRegionId = string.IsNullOrEmpty(context.Request["firstrunAwsRegion"]) ? -1 : int.Parse(context.Request["firstrunAwsRegion"]);

                //azure
                var azureAppId = context.Request["AzureAppId"] ?? "";
                var azureAppSecret = !string.IsNullOrEmpty(context.Request["AzureAppSecret"]) ? ed.EncodePassword(context.Request["AzureAppSecret"]) : "";
                var azureDirectoryId = context.Request["AzureDirectoryId"] ?? "";
                // subscriptionId becomes the Name of the Azure scanning target created below.
                var subscriptionId = context.Request["AzureSubId"] ?? "";

                //office365
                var office365User = context.Request["Office365Username"] ?? "";
                var office365Pass = !string.IsNullOrEmpty(context.Request["Office365Pass"]) ? ed.EncodePassword(context.Request["Office365Pass"]) : "";

                //intune
                var intuneUser = context.Request["IntuneUsername"] ?? "";
                var intunePass = !string.IsNullOrEmpty(context.Request["IntunePassword"]) ? ed.EncodePassword(context.Request["IntunePassword"]) : "";
                var intuneAppId = context.Request["IntuneAppId"] ?? "";
                

                string dateformat = context.Request["dateformat"];
                // Values 1 to 3 map to format strings. Any other value, including null, is stored
                // and put on the user exactly as it was posted.
                switch (dateformat)
                {
                    case "1": dateformat = "dd/MM/yyyy";
                        break;
                    case "2": dateformat = "MM/dd/yyyy";
                        break;
                    case "3": dateformat = "yyyy-MM-dd";
                        break;
                }
            

                try
                {
                    // The Windows and SNMP updates share one try block, so a failure on the
                    // Windows row also skips the SNMP update. When the skip box is checked, the
                    // fixed local user name replaces whatever was typed, and WinPass is still
                    // written.
                    DB.ExecuteDataset("UPDATE TsysCredentials SET Username=@q2, Password=@q3, KeyHash = @hash WHERE GlobalKey=1 AND Credtype = 1", new[] {DB.NewDBParameter("@q2", WinSkip ? @".\ralvorixuser" : WinUser), DB.NewDBParameter("@q3", WinPass), DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash) });
                    // When EncodePassword returns null, the SNMP row keeps its stored password and
                    // hash.
                    if (SNMP != null)
                        DB.ExecuteDataset("UPDATE TsysCredentials SET Password=@q3, KeyHash = @hash WHERE GlobalKey=1 AND Credtype=2 ", new[] { DB.NewDBParameter("@q3", SNMP), DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash)});
                }
                catch
                { }

                // The SSH row is updated only when a user name was posted, and the password may
                // still be empty. Its own try block means a failure here does not stop the VMware
                // update.
                if (!string.IsNullOrEmpty(SSHUser))
                {
                    try
                    {
                        DB.ExecuteDataset("UPDATE TsysCredentials SET Username=@q2, Password=@q3, KeyHash = @hash WHERE GlobalKey = 1 AND CredType = 3", new[] { DB.NewDBParameter("@q2", SSHUser), DB.NewDBParameter("@q3", SSHPass), DB.NewDBParameter("@hash", hash == null ? DBNull.Value :  (object)hash)});
                    }
                    catch
                    { }
                }

                if (!string.IsNullOrEmpty(VMwareUser))
                {
                    try
                    {
                        DB.ExecuteDataset("UPDATE TsysCredentials SET Username=@q2, Password=@q3, KeyHash = @hash WHERE GlobalKey = 1 AND CredType = 4", new[] { DB.NewDBParameter("@q2", VMwareUser), DB.NewDBParameter("@q3", VMwarePass), DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash)});
                    }
                    catch
                    { }
                }

                //enable AD Scanning for ServerName":DNSDomain
                if (AdScan & IsDomain)
                {
                    // A schedule row is looked up by server, the ADSI form of the DNS domain and
                    // the NetBIOS name. A new one is inserted only when none matches, so repeated
                    // saves add no duplicate.
                    if (DB.ExecuteDataset("SELECT Enabled FROM tsysUserSchedule WHERE Servername = @p1 AND Scantarget = @p2 AND Netbiosdomain = @p3",
                       new[] {
                         DB.NewDBParameter("@p1",ServerName),
                         DB.NewDBParameter("@p2",General.ConvertDNSToADSI(DNSDomainName)),
                         DB.NewDBParameter("@p3",NetbiosName)
                       }).Rows.Count == 0)
                    {
                        // The new schedule row is enabled, set to scan now and active on all seven
                        // days.
                        DB.ExecuteDataset("INSERT INTO tsysUserSchedule(Servername,Scantarget,Netbiosdomain,Enabled,ScanNow, Day1, Day2, Day3, Day4, Day5, Day6, Day7) VALUES(@server,@target,@netbios,1,1,1,1,1,1,1,1,1)",
                            new []
                            {
                                DB.NewDBParameter("@server",ServerName),
                                DB.NewDBParameter("@target", General.ConvertDNSToADSI(DNSDomainName)),
                                DB.NewDBParameter("@netbios",NetbiosName)
                            });
                        // UpdateController.Update gets DomainUserScanning only after a new row is
                        // inserted.
                        Controllers.UpdateController.Update(Enums.UpdateItem.DomainUserScanning);
                    }
                }

                // The domain is added to tsysASDomains even when the schedule row above already
                // existed. A failed insert is ignored, and active scanning is turned on either
                // way.
                if (AdScan & IsDomain)
                {
                    try
                    {
                        DB.ExecuteDataset("INSERT INTO tsysASDomains(Servername,Domainname,Netbiosname) VALUES(@q1,@q2,@q3)",
                            new []
                            {
                                DB.NewDBParameter("@q1",ServerName),
                                DB.NewDBParameter("@q2",DNSDomainName),
                                DB.NewDBParameter("@q3",NetbiosName)
                            });
                        // AsDomains goes to Update only when the insert succeeded.
                        Controllers.UpdateController.Update(Enums.UpdateItem.AsDomains);
                    }
                    catch
                    { }
                    
                    // No try block surrounds this update, so an exception here is not caught and
                    // ends the rest of the save.
                    DB.ExecuteNonQuery("UPDATE tsysASServers SET activescanning=1 WHERE Servername=@Servername", new[]{ DB.NewDBParameter("@Servername", ServerName) });
                }



                //enable workgroup scan and add workgroup

                if (AdScan & !IsDomain)
                {
                    try
                    {
                        // NetbiosName serves as the workgroup name, since outside a domain it
                        // holds the server row's DomainName.
                        DB.ExecuteDataset("INSERT INTO tsysASWorkgroups(Servername, Workgroup) VALUES(@q1,@q2)",
                            new []
                            {
                                DB.NewDBParameter("@q1",ServerName),
                                DB.NewDBParameter("@q2",NetbiosName)
                            });
                        DB.ExecuteNonQuery("UPDATE tsysASServers SET workgroupscanning=1 WHERE Servername=@Servername", new[] { DB.NewDBParameter("@Servername", ServerName)});
                    }
                    catch { }
                    
                    // The workgroupscanning update is repeated outside the try block, so it still
                    // runs when the workgroup insert fails.
                    DB.ExecuteNonQuery("UPDATE tsysASServers SET workgroupscanning=1 WHERE Servername=@Servername", new[] { DB.NewDBParameter("@Servername", ServerName)});
                    // AsWorkgroups goes to Update whether or not the workgroup insert succeeded.
                    Controllers.UpdateController.Update(Enums.UpdateItem.AsWorkgroups);
                }

                #region save cloud configs

                // Each of the VCenter, Citrix and AWS updates has its own try block, so a failure
                // in one is dropped and the next one still runs.
                try
                {
                    if (!string.IsNullOrEmpty(VCenterUser))
                    {
                        // Only the global row (GlobalKey 1) of that CredType is changed. If no
                        // such row exists, the UPDATE matches nothing and nothing is written.
                        DB.ExecuteDataset("UPDATE TsysCredentials SET Username=@username, Password=@password, KeyHash = @hash WHERE GlobalKey = 1 AND CredType = @credtype",
                            new[]
                            {
                                DB.NewDBParameter("@username", VCenterUser),
                                DB.NewDBParameter("@password", VCenterPass),
                                DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash),
                                DB.NewDBParameter("@credtype", (int) Enums.CredentialType.VCenter)

                            });
                    }
                }
                catch
                { }

                try
                {
                    if (!string.IsNullOrEmpty(CitrixUser))
                    {
                        DB.ExecuteDataset("UPDATE TsysCredentials SET Username=@username, Password=@password, KeyHash = @hash WHERE GlobalKey = 1 AND CredType = @credtype",
                            new[]
                            {
                                DB.NewDBParameter("@username", CitrixUser),
                                DB.NewDBParameter("@password", CitrixPass),
                                DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash),
                                DB.NewDBParameter("@credtype", (int) Enums.CredentialType.Citrix)

                            });
                    }
                }
                catch
                { }

                try
                {
                    // The AWS region step sits inside this same block. It is tried only when an
                    // access key was posted, and a failed credential update also skips the region.
                    if (!string.IsNullOrEmpty(awsUser))
                    {
                        DB.ExecuteDataset("UPDATE TsysCredentials SET Username=@username, Password=@password, KeyHash = @hash WHERE GlobalKey = 1 AND CredType = @credtype",
                            new[]
                            {
                                DB.NewDBParameter("@username", awsUser),
                                DB.NewDBParameter("@password", awsPass),
                                DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash),
                                DB.NewDBParameter("@credtype", (int) Enums.CredentialType.AWS)

                            });

                        // A region is added only when its id is in the list GetAllRegions returns,
                        // so an unknown id is ignored. The region is linked to the global AWS
                        // credential through the credential mapping, not directly.
                        if (awsRegionId > -1)
                        {
                            var existing = Controllers.Aws.AwsConfigController.GetAllRegions(ServerName, -1).Any(x => 
                                x.RegionId == awsRegionId);

                            if (existing)
                            {
                                // The new region is enabled, set to scan now and given the
                                // schedule from CreateDefaultScanSchedule.
                                var regionToAdd = new AwsScanningRegion
                                {
                                    RegionId = awsRegionId,
                                    Description = "",
                                    Enabled = true,
                                    ScanNow = true,
                                    Schedule = General.CreateDefaultScanSchedule(),
                                    Servername = ServerName
                                };

                                var regId = Controllers.Aws.AwsConfigController.AddScanningRegion(regionToAdd);
                                // An id of 0 or less from AddScanningRegion means no region was
                                // added, so neither Update nor the mapping runs.
                                if (regId > 0)
                                {
                                    Controllers.UpdateController.Update(Enums.UpdateItem.AwsScanningRegions);
                                    Controllers.CredentialMappingsController.UpdateMapping(Enums.CredentialMappingType.Aws, regId.ToString());
                                }

                            }
                        }
                    }
                }
                catch
                { }

                #region Office 365

                // This step runs only when a user name was posted, and the password may be empty.
                // No try block surrounds it, so an exception here ends the save.
                if (!String.IsNullOrEmpty(office365User))
                {
                    // The id starts at 0, so the check below treats an id the insert did not
                    // return as no credential.
                    var newOffice365CredId = 0;
                    // Office 365 gets a new credential row on every save instead of updating the
                    // global one. If the insert fails to return an id, the target is still
                    // created, but with no credential attached.
                    DB.ExecuteInsert(
                        "INSERT TsysCredentials (Credname, Username, Password, CredType, KeyHash) VALUES ('Office365 (firstrun)', @username, @password, @credtype, @hash)",
                        out newOffice365CredId, DB.NewDBParameter("@username", office365User),
                        DB.NewDBParameter("@password", office365Pass),
                        DB.NewDBParameter("@hash", hash == null ? DBNull.Value : (object)hash),
                        DB.NewDBParameter("@credtype", (int)Enums.CredentialType.Office365)
                        );

                    var x365ScanningTarget = new Office365ScanningTarget
                    {
                        Description = "",
                        Enabled = true,
                        ScanNow = true,
                        Schedule = General.CreateDefaultScanSchedule(),
                        Servername = ServerName
                    };
                    var newItemId = Controllers.Office365.Office365ScanningTargetController.AddScanningTarget(x365ScanningTarget);
                    // The credential is attached only when both ids are positive, while the Update
                    // call and the mapping need only a positive target id.
                    if (newOffice365CredId > 0 && newItemId > 0)
                    {
                        Controllers.Office365.Office365ScanningTargetController.AddCredential(newItemId,
                        newOffice365CredId, 1);
                    }
                    if (newItemId > 0)
                    {
                        Controllers.UpdateController.Update(Enums.UpdateItem.Office365ScanningTargets);
                        Controllers.CredentialMappingsController.UpdateMapping(Enums.CredentialMappingType.Office365, newItemId.ToString());
                    }
                }
                #endregion

                #region Azure

                // IsNullOrWhiteSpace makes fields holding only spaces count as empty. No try block
                // surrounds this step, so an exception here ends the save.
                if (!string.IsNullOrWhiteSpace(azureAppId) && 
                    !string.IsNullOrWhiteSpace(azureAppSecret) && 
                    !string.IsNullOrWhiteSpace(azureDirectoryId) &&
                    !string.IsNullOrWhiteSpace(subscriptionId))
                {
                    // Azure stores the directory id in Username and the application id in its own
                    // column. It is saved only when all four fields are filled in.
                    DB.ExecuteDataset(
                        "UPDATE TsysCredentials SET Username = @Username, Password = @Password, KeyHash = @KeyHash, AzureApplicationID = @AzureApplicationID WHERE GlobalKey = 1 AND CredType = @CredType",
                        DB.NewDBParameter("@Username",azureDirectoryId), 
                        DB.NewDBParameter("@Password",azureAppSecret), 
                        DB.NewDBParameter("@KeyHash",hash == null ? DBNull.Value : (object)hash),
                        DB.NewDBParameter("@AzureApplicationID",azureAppId), 
                        DB.NewDBParameter("@CredType",(int)Enums.CredentialType.Azure));

                    // The target is created even when the credential UPDATE matched no row.
                    var azureTarget = new AzureScanningTarget
                    {
                         Name = subscriptionId,
                         Description = "",
                         Enabled = true,
                         ScanNow = true,
                         Schedule = General.CreateDefaultScanSchedule(),
                         Servername = ServerName
                    };

                    var azureController = new Controllers.Azure.AzureConfigController();
                    var newAzureTargetId = azureController.AddScanningTarget(azureTarget);

                    // Update and the credential mapping run only for a positive target id.
                    if (newAzureTargetId > 0)
                    {
                        Controllers.UpdateController.Update(Enums.UpdateItem.AzureScanningTargets);
                        Controllers.CredentialMappingsController.UpdateMapping(Enums.CredentialMappingType.Azure, newAzureTargetId.ToString());
                    }

                }
                #endregion

                #region Intune

                // This step needs the user, password and application id. It adds a new credential
                // named "Intune" through CredentialController, passing the hash and application
                // id, instead of updating a global row.
                if (!string.IsNullOrWhiteSpace(intuneUser) && !string.IsNullOrWhiteSpace(intunePass) &&
                    !string.IsNullOrWhiteSpace(intuneAppId))
                {
                    var intuneCredentialController = new Controllers.CredentialController(new DAL.CredentialRepository());
                    // The credential is created before the target. When AddScanningTarget returns
                    // 0 or less, the new credential stays with no target attached.
                    var newIntuneCredId = intuneCredentialController.AddCredential("Intune", intuneUser, intunePass, false,
                        Enums.CredentialType.Intune,false, hash, intuneAppId);

                    var newIntuneTarget = new IntuneScanningTarget
                    {
                        Description = "",
                        Enabled = true,
                        ScanNow = true,
                        Schedule = General.CreateDefaultScanSchedule(),
                        Servername = ServerName
                    };

                    var intuneController = new Controllers.Intune.IntuneConfigController();
                    var newItemId = intuneController.AddScanningTarget(newIntuneTarget);
                    if (newItemId > 0)
                    {
                        // The credential is attached, Update is called and the mapping is set only
                        // for a positive target id.
                        intuneController.AddCredentialToScanningTarget(newItemId, newIntuneCredId, 1);
                        Controllers.UpdateController.Update(Enums.UpdateItem.IntuneScanningTargets);
                        Controllers.CredentialMappingsController.UpdateMapping(Enums.CredentialMappingType.Intune, newItemId.ToString());
                    }

                }

                #endregion

                #endregion

                #region save IP ranges
                // The IP step has one outer try whose catch rethrows. Inner try blocks swallow
                // failures of single range inserts and location entries.
                if (IpScan)
                {
                    try
                    {
                        //Save  IP range scan settings
                        DataTable dtIpRange = DB.ExecuteDataset("SELECT * FROM tsysInitialNetworkInterfaces");
                        bool currentRangeAsServerScanRange = false;
                        string minIpOfEnabledScanRanges = "";
                        string maxIpOfEnabledScanRanges = "";
                        // CurrentRanges holds the ranges from this request that may become
                        // location entries. Their ends are stored as numeric strings from
                        // ToNumeric, and the typed text is kept as realStart and realEnd.
                        var CurrentRanges = new List<Dictionary<string, string>>();
                        if (dtIpRange.Rows.Count > 0)
                        {
                            // Each interface row yields at most one scan range and one location
                            // candidate.
                            foreach (DataRow dr in dtIpRange.Rows)
                            {
                                // Form field names carry the InterfaceID as a suffix, so they must
                                // match the names the page renders for each row of
                                // tsysInitialNetworkInterfaces.
                                bool currentRangeEnabled = context.Request["cbIPRange" + dr["InterfaceID"]] != null && context.Request["cbIPRange" + dr["InterfaceID"]] == "on";
                                string ipstart = context.Request["txtIPStart" + dr["InterfaceID"]];
                                string ipend = context.Request["txtIPEnd" + dr["InterfaceID"]];
                                // An interface with either end blank is skipped entirely: no scan
                                // range, no location and no effect on the server range.
                                if (!string.IsNullOrWhiteSpace(ipstart) && !string.IsNullOrWhiteSpace(ipend))
                                {
                                    if (currentRangeEnabled)
                                    {
                                        // The first enabled range with both ends filled in becomes
                                        // the server's start and end IP. Ranges enabled later
                                        // never change these values.
                                        if (String.IsNullOrWhiteSpace(minIpOfEnabledScanRanges) && String.IsNullOrWhiteSpace(maxIpOfEnabledScanRanges))
                                        {
                                            minIpOfEnabledScanRanges = ipstart;
                                            maxIpOfEnabledScanRanges = ipend;
                                        }
                                        // When any enabled range equals the server's current start
                                        // and end IP exactly, the server row keeps its range and
                                        // is not updated below.
                                        if (ipstart == startip && ipend == endip)
                                        {
                                            currentRangeAsServerScanRange = true;
                                        }
                                    }
                                    // A failed insert also skips the mapping for that range, and
                                    // the loop moves on to the next interface.
                                    try
                                    {
                                        int newtargetid;
                                        // Every interface that has both ends filled in gets a scan
                                        // range, even when its box is unchecked. @q4 sets both
                                        // Enabled and ScanNow, so an unchecked range is saved
                                        // disabled and is not scanned now. All seven days are on,
                                        // at a noon time on a placeholder date.
                                        DB.ExecuteInsert(@"INSERT INTO tsysIPScanRanges (Servername,Ipstart,Ipend,Enabled,Day1,Day2,Day3,Day4,Day5,Day6,Day7,Day1time,Day2time,Day3time,Day4time,Day5time,Day6time,Day7time,ScanNow,SavePingedIP) 
                                                            VALUES (@q1,@q2,@q3,@q4,1,1,1,1,1,1,1,'1900-01-01 12:00:00.000','1900-01-01 12:00:00.000','1900-01-01 12:00:00.000','1900-01-01 12:00:00.000','1900-01-01 12:00:00.000','1900-01-01 12:00:00.000','1900-01-01 12:00:00.000',@q4,1)",
                                                            out newtargetid, DB.NewDBParameter("@q1", ServerName), DB.NewDBParameter("@q2", ipstart), DB.NewDBParameter("@q3", ipend), DB.NewDBParameter("@q4", currentRangeEnabled));
                                        // The mapping is keyed by the new scan range id as text.
                                        Controllers.CredentialMappingsController.UpdateMapping(Enums.CredentialMappingType.IPRange, newtargetid.ToString());
                                    }
                                    catch
                                    { }

                                    try
                                    {
                                        IPAddress ipStart, ipEnd;
                                        // When parsing fails, TryParse leaves the address null and
                                        // ToNumeric throws. The empty catch below then skips only
                                        // the location entry for this interface, and the scan
                                        // range inserted above stays.
                                        IPAddress.TryParse(ipstart, out ipStart);
                                        IPAddress.TryParse(ipend, out ipEnd);
                                        var ipStartnum = ToNumeric(ipStart);
                                        var ipEndnum = ToNumeric(ipEnd);
                                        // Here the new range is compared only with ranges
                                        // collected earlier in this request. Saved locations are
                                        // checked after the loop.
                                        var alreadyExist = false;
                                        foreach (var range in CurrentRanges)
                                        {
                                            // A new range counts as already present when either of
                                            // its ends is at or above an earlier range's start and
                                            // either end is at or below that range's end. Ranges
                                            // whose ends parse the same as an earlier range are
                                            // therefore left out of the location list.
                                            if (ipStartnum >= Convert.ToInt64(range["startIp"]) || ipEndnum >= Convert.ToInt64(range["startIp"]))
                                            {
                                                if (ipStartnum <= Convert.ToInt64(range["endIp"]) || ipEndnum <= Convert.ToInt64(range["endIp"]))
                                                {
                                                    alreadyExist = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!alreadyExist) //insert new location based on interface name
                                        {
                                            // The location name is "Local Subnet - " followed by
                                            // the interface's Name column.
                                            var newIpRange = new Dictionary<string, string> {
                                                {"startIp", ipStartnum.ToString()},
                                                {"endIp", ipEndnum.ToString()},
                                                {"realStart", ipstart},
                                                {"realEnd", ipend},
                                                {"ipLocation", "Local Subnet - " + dr["Name"]},
                                            };
                                            CurrentRanges.Add(newIpRange);
                                        }
                                    }
                                    catch
                                    { }

                                }


                            }
                            // Locations are written only when this request collected at least one
                            // range.
                            if (CurrentRanges.Count > 0)
                            {
                                try
                                {
                                    //Save ip scan ranges to tsysIPLocation
                                    var dtLocations = DB.ExecuteDataset("SELECT * FROM tsysiplocations where LocationID <> -1");
                                    // Each collected range is checked against the saved locations
                                    // read once before this loop. Ranges inserted during the loop
                                    // are not compared with each other here.
                                    foreach (var newRange in CurrentRanges)
                                    {
                                        var addRange = true;
                                        //To avoid overlapping ranges in the tsysIpLocation table, we don't add those to the list.
                                        foreach (DataRow dr in dtLocations.Rows)
                                        {
                                            // The overlap test against saved locations uses the
                                            // same either-end rule as the test between ranges in
                                            // this request. A range is added only when no location
                                            // other than LocationID -1 matches it.
                                            if (Convert.ToInt64(dr["StartIP"]) >= Convert.ToInt64(newRange["startIp"]) || Convert.ToInt64(dr["EndIp"]) >= Convert.ToInt64(newRange["startIp"]))
                                            {
                                                if (Convert.ToInt64(dr["StartIP"]) <= Convert.ToInt64(newRange["endIp"]) || Convert.ToInt64(dr["EndIp"]) <= Convert.ToInt64(newRange["endIp"]))
                                                {
                                                    addRange = false;
                                                    break;
                                                }
                                            }
                                        }
                                        if (addRange)
                                        {
                                            // The numeric ends go to startip and endip and the
                                            // typed text to realstart and realend.
                                            DB.ExecuteNonQuery("INSERT INTO tsysiplocations (startip,endip,IPlocation,realstart,realend) VALUES (@startip,@endip,@IPlocation,@realstart,@realend)",
                                                 DB.NewDBParameter("@startip", newRange["startIp"]),
                                                DB.NewDBParameter("@endip", newRange["endIp"]),
                                                DB.NewDBParameter("@IPlocation", newRange["ipLocation"]),
                                                DB.NewDBParameter("@realstart", newRange["realStart"]),
                                                DB.NewDBParameter("@realend", newRange["realEnd"]));
                                        }
                                    }
                                }
                                catch
                                { }
                            }
                        }

                        if (!currentRangeAsServerScanRange && !String.IsNullOrWhiteSpace(minIpOfEnabledScanRanges) && !String.IsNullOrWhiteSpace(maxIpOfEnabledScanRanges))
                        {
                            //change range for tsysAsServerRange
                            DB.ExecuteNonQuery("UPDATE tsysasservers SET StartIP=@StartIP, EndIP=@EndIP WHERE servername=@servername",
                                    DB.NewDBParameter("@servername", ServerName),
                                    DB.NewDBParameter("@StartIP", minIpOfEnabledScanRanges),
                                    DB.NewDBParameter("@EndIP", maxIpOfEnabledScanRanges)
                                );
                        }

                    }
                    catch (Exception ex)
                    {
                        // The inner exception is replaced by one that carries only its message, so
                        // the original stack trace is lost. An error escaping here stops the rest
                        // of the save, including clearing Firstrun.
                        throw new Exception("Error while saving IP scanning settings: " + ex.Message);
                    }
                    // These two calls come after the outer try, so they run only when the IP step
                    // did not throw.
                    Controllers.UpdateController.Update(Enums.UpdateItem.IPLocations, Enums.UpdateItem.IpScanRanges);
                    // IPscannow is also set unconditionally further down, so it ends as 1 whether
                    // or not IP scanning was chosen.
                    DB.ExecuteDataset("UPDATE tsysASServers SET IPscannow=1 WHERE Servername=@q1", new []{DB.NewDBParameter("@q1",ServerName)});
                }
                #endregion
                #region license
                // A blank key skips this step. Errors while creating or adding the license are
                // logged to file, and the save goes on.
                if (!string.IsNullOrWhiteSpace(license))
                {
                    try
                    {
                        //create and add license if not blank
                        var c = new Controllers.LicenseController(new DAL.ConfigRepository());
                        var newLicense = c.CreateLicenseWithKey(license);
                        c.AddLicense(newLicense);
                    }
                    catch (Exception ex)
                    {
                        ErrorLogging.LogToFile(ex, "");
                    }
                }
                #endregion


                //last part of wizard
                DB.ExecuteDataset("UPDATE TsysConfig SET updatecheck=1");
                //enable IP range and warranty scanning
                DB.ExecuteDataset("UPDATE tsysASServers SET IPscannow=1, enableWarrantyScanning=@war WHERE Servername=@q1", new[] { DB.NewDBParameter("@q1", ServerName), DB.NewDBParameter("@war", enablewarranty) });
                #region login

                // The chosen date format goes to four places: the current user object,
                // tsysWebUsers by PageID, the session and the cached user dictionary.
                WebUser usr = User.Current();
                usr.DateFormat = dateformat;
                DB.ExecuteNonQuery("UPDATE tsysWebUsers SET DateFormat=@DateFormat WHERE PageID=@PageID", new[] {
                    DB.NewDBParameter("@DateFormat", dateformat),
                    DB.NewDBParameter("@PageID", usr.PageID)
                });

                
                context.Session["Webuser"] = usr;
                // The cache entry is a dictionary keyed by session id, and its indexer adds the
                // user when the session was not listed.
                var allusers = (ConcurrentDictionary<string, WebUser>)Controllers.CacheController.GetFromCache(Enums.CacheItem.WebUsers);
                // The cached web user for this session is replaced so the new date format applies
                // without logging in again.
                allusers[context.Session.SessionID] = usr;
                // Firstrun is cleared only after every step above has finished, so an exception
                // thrown earlier leaves the wizard to run again.
                DB.ExecuteDataset("UPDATE TsysConfig SET Firstrun=0");

                
                // The session value under "updatecheck" is reset to an empty string, next to the
                // LastUpdateCheck change below.
                User.Current().SessionObjects["updatecheck"] = "";
                // LastUpdateCheck is set ten days in the past so the next check for updates is due
                // right away.
                DB.ExecuteDataset("UPDATE tsysconfig SET LastUpdateCheck=getdate()-10");
                #endregion

                // The last Update call names TsysConfig, Credentials and AsServers, whose rows
                // this save wrote. It runs only when no earlier step threw.
                GARTATRO.Controllers.UpdateController.Update(Enums.UpdateItem.TsysConfig, Enums.UpdateItem.Credentials, Enums.UpdateItem.AsServers);
            }
        }

        /// <summary>
        /// Converts an IPv4 address to a long that sorts in the same order as the address. The
        /// result is used only to compare the ends of ranges in the IP range step.
        /// </summary>
        public static long ToNumeric(IPAddress ipaddress) 
        {
            // An IPv4 address gives four bytes, and the loop reads only the first four.
            var addrBytes = ipaddress.GetAddressBytes();
            long result = 0;
            for (int i = 0; i < 4; i++)
            {
                result *= 1000;
                result += addrBytes[i];
            }

            return result;
        }
       
       
    }

}
