/*
 * Sets up and tears down the shared state of an ASP.NET web console, and handles its request,
 * session and error events. Application_Start fills the cache entries, lock objects and
 * Application-state dictionaries that later handlers cast and lock on, loads settings from the
 * database, and starts background refresh threads. Session_Start can check a client certificate
 * and sends unauthenticated page requests to login; otherwise ContinueSessionStart builds the
 * session's WebUser, registers it under the session ID, creates the database user if needed, and
 * starts a per-session Refresh thread. Session_End removes those registrations and tells the
 * refresh thread to stop by putting its thread ID into TerminateThreads. Application_Error logs
 * the failure and writes an HTML error page whose text depends on the HTTP code, the database
 * error number and a live connection check, while SetDatabaseInfo stores the connection string,
 * the provider flags and the SQL Server major version.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.SessionState;
using log4net.Config;
using GARTATRO.CF;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Models;

namespace GARTATRO.WS
{
    /// <summary>
    /// Holds no instance state and only one constant; every shared value lives in
    /// HttpApplicationState, the session or CacheController, so each handler must look up and cast
    /// entries by key.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// IsMaxRequestExceededException compares this value with ErrorCode twice: once on an
        /// HttpUnhandledException wrapper to decide whether to unwrap it, and once on the
        /// HttpException underneath.
        /// </summary>
        private const int TimedOutExceptionCode = -2147467259;
        
        /// <summary>
        /// Runs on every request. It switches the thread to en-US for UI and formatting but keeps
        /// the number format of the server's culture, and it fixes dates to M/d/yyyy with 24-hour
        /// HH:mm times, so parsing and output do not depend on the server locale.
        /// </summary>
        public static void Application_BeginRequest(object sender, EventArgs e)
        {
            // Read before the culture is replaced. Assigning it back after the switch keeps the
            // server's decimal and group separators, so on a server whose culture uses a decimal
            // comma, 1.5 still renders as "1,5".
            NumberFormatInfo numformat = Thread.CurrentThread.CurrentCulture.NumberFormat;
            // Built from the current culture name before the switch, so the short date pattern
            // saved below is the server's own and not the en-US one.
            CultureInfo dateformat = new CultureInfo(Thread.CurrentThread.CurrentCulture.ToString());
            // Application-wide value that every request writes again with the pattern of the
            // thread culture it starts with.
            HttpContext.Current.Application["nativeDateFormat"] = dateformat.DateTimeFormat.ShortDatePattern;
            // useUserOverride is false, so regional overrides made on the server do not leak into
            // the en-US settings. A culture built this way is writable, which the assignments that
            // follow depend on.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US", false);
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
            Thread.CurrentThread.CurrentCulture.NumberFormat = numformat;
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern = "HH:mm";
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.DateSeparator = "/";
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern = "M/d/yyyy";

            // A missing setting counts as empty. The SAMEORIGIN header is therefore sent unless
            // the setting reads ALLOW in any letter case, for example "allow".
            if ((System.Configuration.ConfigurationManager.AppSettings["x-frame-options"] ?? "").ToUpper() != "ALLOW")
            {
                // Do not allow the webpage to be embedded into an frame, unless it is on the same domain.
                HttpContext.Current.Response.AddHeader("x-frame-options", "SAMEORIGIN");
            }
        }
        
        /// <summary>
        /// Order matters here. Logging is configured first so later failures can be logged. Cache
        /// entries and lock objects are created before any FillCache call or thread reads them.
        /// Everything runs inside one try, so an exception part way through is only logged, and
        /// everything after it (threads, images, index flags) is left undone for this application
        /// lifetime.
        /// </summary>
        public static void Application_Start(object sender, EventArgs e)
        {
            // log4net reads Log4Net.config from the application base directory, not from
            // web.config.
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log4Net.config")));
            ErrorLogging.Info("Global.Application_Start()");
            try
            {
                HttpContext context = HttpContext.Current;

                // Session ID to WebUser. ContinueSessionStart writes entries, each Refresh thread
                // reads its own entry every minute, and Session_End removes it; being concurrent,
                // it needs no separate lock.
                CacheController.SetCacheItem(CacheItem.WebUsers, new ConcurrentDictionary<string, WebUser>());
                // AgentTeams and TeamMembers are keyed by session ID, and Session_End removes the
                // entry for a session once that session's count reaches its last use.
                CacheController.SetCacheItem(CacheItem.AgentTeams, new Dictionary<string, DataTable>());
                CacheController.SetCacheItem(CacheItem.TeamMembers, new Dictionary<string, DataTable>());
                // Session ID to return URL. Guarded by LoginReturn_lock, and Session_End clears
                // the entry unless it is called manually.
                CacheController.SetCacheItem(CacheItem.LoginReturn, new Dictionary<string, string>());

                // One lock object per cached collection. They are created before the first
                // FillCache so that every reader and refresher locks on the same instance for the
                // whole application lifetime.
                CacheController.SetCacheItem(CacheItem.HDReport_lock, new object());
                CacheController.SetCacheItem(CacheItem.TicketTypes_lock, new object());
                CacheController.SetCacheItem(CacheItem.TicketStates_lock, new object());
                CacheController.SetCacheItem(CacheItem.Teams_lock, new object());
                CacheController.SetCacheItem(CacheItem.Priorities_lock, new object());
                CacheController.SetCacheItem(CacheItem.Eventtypes_lock, new object());
                CacheController.SetCacheItem(CacheItem.KBCategories_lock, new object());
                CacheController.SetCacheItem(CacheItem.News_lock, new object());
                CacheController.SetCacheItem(CacheItem.HDCustomfields_lock, new object());
                CacheController.SetCacheItem(CacheItem.KBArticles_lock, new object());
                CacheController.SetCacheItem(CacheItem.HDShortcuts_lock, new object());
                // Guards the TerminateThreads dictionary, which Refresh, ContinueSessionStart and
                // Session_End all change.
                CacheController.SetCacheItem(CacheItem.TerminateThreads_lock, new object());
                CacheController.SetCacheItem(CacheItem.ScanningMenuReports_lock, new object());
                CacheController.SetCacheItem(CacheItem.TemplateCategories_lock, new object());
                CacheController.SetCacheItem(CacheItem.Templates_lock, new object());
                CacheController.SetCacheItem(CacheItem.LoginReturn_lock, new object());
                CacheController.SetCacheItem(CacheItem.Events_lock, new object());
                CacheController.SetCacheItem(CacheItem.HDSource_lock, new object());
                CacheController.SetCacheItem(CacheItem.TicketCustomField_lock, new object());
                CacheController.SetCacheItem(CacheItem.Ticketdescription_lock, new object());
                CacheController.SetCacheItem(CacheItem.EmailTemplates_lock, new object());
                CacheController.SetCacheItem(CacheItem.AutomaticClosingRules_lock, new object());

                // Managed thread ID to thread. A Refresh loop ends once its own ID shows up here,
                // and then removes that ID under TerminateThreads_lock.
                CacheController.SetCacheItem(CacheItem.TerminateThreads, new Dictionary<int, Thread>());
                // Session ID to that session's Refresh thread. Code here guards it with the
                // Application lock_refreshThreads object, not with a cache lock.
                CacheController.SetCacheItem(CacheItem.RefreshThreads, new Dictionary<string, Thread>());
                // The version is kept both in the cache and in Application state;
                // Application_Error reloads the Application copy if it is null before printing it
                // on the error page.
                CacheController.SetCacheItem(CacheItem.WebVersion, General.GetWebversion(false));
                // A non-null HttpRuntime.IISVersion is taken to mean the site is hosted by IIS.
                CacheController.SetCacheItem(CacheItem.IISVersion, HttpRuntime.IISVersion != null ? "IIS Server" : "Other web server");
                context.Application["webversion"] = General.GetWebversion(false);

                
                // The license is loaded ahead of the bulk fill below, and is listed there again;
                // ContinueSessionStart reads it from the cache to decide whether a first user may
                // become an agent.
                CacheController.FillCache(new List<CacheItem>
                {
                    CacheItem.License
                }, lockRequest: true);

                
                // Each of these items gets its own named MemoryCache instance rather than an entry
                // in the shared cache.
                CacheController.SetCacheItem(CacheItem.TicketCustomField, new System.Runtime.Caching.MemoryCache("TicketCustomField"));
                CacheController.SetCacheItem(CacheItem.Ticketdescription, new System.Runtime.Caching.MemoryCache("Ticketdescription"));

                // Cleanup pictures which may have been returned from changes not by 'Cancel'
                try
                {
                    // Deletes leftover JPEGs whose names end in "(temp).jpg". Each folder has its
                    // own try, so a missing folder or a locked file stops the cleanup of that
                    // folder only, and startup goes on.
                    var dirasset = new DirectoryInfo(context.Server.MapPath("~/assetpictures/"));
                    foreach (FileInfo f in dirasset.GetFiles("*(temp).jpg"))
                    {
                        f.Delete();
                    }
                }
                catch { }
                try
                {
                    var diruser = new DirectoryInfo(context.Server.MapPath("~/userpictures/"));
                    foreach (FileInfo f in diruser.GetFiles("*(temp).jpg"))
                    {
                        f.Delete();
                    }
                }
                catch { }

                //Check for stackerrors
                string hidestack = System.Configuration.ConfigurationManager.AppSettings["hidestackerror"];
                // Only the exact string "1" sets the flag. Application_Error then leaves out the
                // technical details block and the stack trace.
                if (hidestack != null && hidestack == "1")
                {
                    context.Application["hidestack"] = "1";
                }

                // Reset values
                context.Application["userpictures"] = new Hashtable();
                context.Application["assetpictures"] = new Hashtable();
                context.Application["hduserpictures"] = new Hashtable();
                context.Application["metropictures"] = new Hashtable();

                context.Application["lock_userpictures"] = new object();
                context.Application["lock_assetpictures"] = new object();
                context.Application["lock_hduserpictures"] = new object();
                context.Application["lock_metropictures"] = new object();



                // GetAppSetting returns "1" only when the setting is exactly "1" and returns "0"
                // otherwise, so a value such as "true" or "yes" turns the feature off.
                var addLanguage = GetAppSetting("AddLanguage", "0", "1");
                var textToXx = GetAppSetting("TextToXX", "0", "1");
                var textToJunk = GetAppSetting("TextToJunk", "0", "1");
                CacheController.SetCacheItem(CacheItem.TranslationContainer, new Models.TranslationContainer(new Hashtable(), addLanguage == "1", textToXx == "1", textToJunk == "1"));
                
                // Session ID to WebUser, guarded by lock_runningSessions. ContinueSessionStart
                // replaces the entry for a session and Session_End removes it.
                context.Application["runningSessions"] = new Dictionary<string, WebUser>();
                context.Application["lock_runningSessions"] = new object();
                context.Application["lock_refreshThreads"] = new object();

                // Dictionaries keyed by integer IDs are created empty at each start, so nothing
                // held in them survives an application restart.
                context.Application["edittickets"] = new Dictionary<int, Dictionary<int, HelpdeskActions.UserStamp>>();
                context.Application["addingnotes"] = new Dictionary<int, Dictionary<int, HelpdeskActions.UserStamp>>();

                context.Application["lock_ticketmozaiek"] = new object();
                context.Application["ticketmozaiek"] = new Dictionary<int, string[]>();

                context.Application["lock_ticketdescriptions"] = new object();
                context.Application["ticketdescriptions"] = new Dictionary<int, string>();

                context.Application["lock_ticketSLAfinals"] = new object();
                context.Application["ticketSLAfinals"] = new Dictionary<int, string[]>();

                context.Application["lock_customfieldsCollection"] = new object();

                context.Application["lock_ticketAssets"] = new object();
                context.Application["ticketAssets"] = new Dictionary<int, List<string[]>>();

                context.Application["lock_ticketCCusers"] = new object();
                context.Application["ticketCCusers"] = new Dictionary<int, List<Client>>();

                context.Application["lock_ticketNotes"] = new object();
                context.Application["ticketNotes"] = new Dictionary<int, Dictionary<int, int>>();

                // The whole htbllook table is kept as a DataSet in Application state.
                context.Application["hdlook"] = DB.ExecuteDataset("SELECT * FROM htbllook");
                General.UpdateHdSetup();
                context.Application["CredentialEncryption"] = new CredentialEncryption();
                // True unless footertype, read as text, equals "1".
                context.Application["personalfooter"] = DB.ExecuteScalar("SELECT TOP 1 footertype FROM htblemailsetup").ToString() != "1";

                // Only the first row is kept. For each weekday the *not column is forced to 'True'
                // when the day's two times are equal and otherwise keeps the stored value; for
                // example, mon = mon2 gives monnot 'True' whatever monnot holds in the table.
                context.Application["businesshours"] = DB.ExecuteDataset(@"SELECT [mon],[mon2],[tue],[tue2],[wed],[wed2],[thu],[thu2],[fri],[fri2],[sat],[sat2],[sun],[sun2],
                                                                    CASE WHEN [mon] = [mon2] THEN 'True' ELSE [monnot] END AS [monnot],
                                                                    CASE WHEN [tue] = [tue2] THEN 'True' ELSE [tuenot] END AS [tuenot],
                                                                    CASE WHEN [wed] = [wed2] THEN 'True' ELSE [wednot] END AS [wednot],
                                                                    CASE WHEN [thu] = [thu2] THEN 'True' ELSE [thunot] END AS [thunot],
                                                                    CASE WHEN [fri] = [fri2] THEN 'True' ELSE [frinot] END AS [frinot],
                                                                    CASE WHEN [sat] = [sat2] THEN 'True' ELSE [satnot] END AS [satnot],
                                                                    CASE WHEN [sun] = [sun2] THEN 'True' ELSE [sunnot] END AS [sunnot]
                                                                    FROM [htblbusinesshours]").Rows[0];
                // Becomes an empty string whenever showbanner is not 1, so callers can test for an
                // empty string instead of reading a separate flag.
                context.Application["banner"] = DB.ExecuteScalar("SELECT TOP 1 CASE WHEN showbanner = 1 THEN banner ELSE '' END AS thebanner FROM TsysConfig").ToString();
                context.Application["showrolechange"] = (bool)DB.ExecuteDataset("SELECT showrolechanges FROM tsysconfig").Rows[0][0];
                context.Application["LanguageUpdate"] = Utils.FixDbNull<int>(DB.ExecuteDataset("SELECT LanguageUpdate FROM tsysconfig").Rows[0][0]);

                context.Application["lock_ClearIndexRecord"] = new object();

                //Get the web upload max size
                var section = System.Configuration.ConfigurationManager.GetSection("system.web/httpRuntime") as HttpRuntimeSection;
                // MaxRequestLength is in kilobytes, and the integer division by 1024 already drops
                // the remainder before Floor runs: 30720 gives 30 MB and 5000 gives 4. If the
                // section cannot be read, the value falls back to 30.
                context.Application["MaxFileSize"] = section != null ? (int)Math.Floor((double)(section.MaxRequestLength / 1024)) : 30;

                // Bulk load of the cached lookup collections with lockRequest set; it runs after
                // every lock object above exists and after the Application entries they may use.
                CacheController.FillCache(new List<CacheItem>
                {
                    CacheItem.Client,
                    CacheItem.TicketType,
                    CacheItem.Agent,
                    CacheItem.Team,
                    CacheItem.TicketState,
                    CacheItem.Priority,
                    CacheItem.KBCategory,
                    CacheItem.HDCustomField,
                    CacheItem.EventType,
                    CacheItem.Event,
                    CacheItem.News,
                    CacheItem.HDReport,
                    CacheItem.HDShortcut,
                    CacheItem.EventType,
                    CacheItem.Languages,
                    CacheItem.TemplateCategory,
                    CacheItem.Template,
                    CacheItem.HDSource,
                    CacheItem.WebRoles,
                    CacheItem.CredentialMappings,
                    CacheItem.EmailTemplate,
                    CacheItem.License,
                    CacheItem.AutomaticClosingRule
                }, lockRequest: true);

                //Initialize LUCENE TEXT ANALYZERS SYNONYMS LIST
                Tr.Init();

                // Each rebuild flag is handled once per start: the index folder under App_Data is
                // deleted and the flag is reset to 0. If the delete throws, the flag stays set and
                // the same attempt happens at the next start.
                using (var result = DB.ExecuteDataset("SELECT rebuildTicketIndex, rebuildKBIndex FROM tsysConfig"))
                {
                    if (Utils.FixDbNull<bool>(result.Rows[0]["rebuildTicketIndex"]))
                    {

                        try
                        {
                            if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "App_Data/tickets_index"))
                            {
                                General.DeleteDirectory(AppDomain.CurrentDomain.BaseDirectory + "App_Data/tickets_index");
                            }
                            DB.ExecuteNonQuery("UPDATE tsysConfig SET rebuildTicketIndex = 0");
                        }
                        catch (Exception ex)
                        {
                            ErrorLogging.LogToFile(ex, "Application_Start");
                        }
                    }

                    if (Utils.FixDbNull<bool>(result.Rows[0]["rebuildKBIndex"]))
                    {
                        try
                        {
                            if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "App_Data/kbs_index"))
                            {
                                General.DeleteDirectory(AppDomain.CurrentDomain.BaseDirectory + "App_Data/kbs_index");
                            }
                            DB.ExecuteNonQuery("UPDATE tsysConfig SET rebuildKBIndex = 0");
                        }
                        catch (Exception ex)
                        {
                            ErrorLogging.LogToFile(ex, "Application_Start");
                        }
                    }
                }

                // Runs only after the index folders may have been deleted above.
                TicketSearch.OpenLocks();
                KBSearch.OpenLocks();

                // HdLuceneRamReady is 0 when HdRAMIndex is exactly "1" and -1 otherwise.
                if (System.Configuration.ConfigurationManager.AppSettings["HdRAMIndex"] == "1")
                {
                    context.Application["HdLuceneRamReady"] = 0;
                }
                else
                {
                    context.Application["HdLuceneRamReady"] = -1;
                }

                // The first refresh thread exists only when HdUpdateThread is exactly "1". The
                // context is passed as the thread argument because HttpContext.Current is not set
                // on a newly created thread.
                if (System.Configuration.ConfigurationManager.AppSettings["HdUpdateThread"] == "1")
                {
                    // As a background thread it does not keep the worker process alive at
                    // shutdown.
                    context.Application["HdUpdateThread"] = new Thread(HelpdeskActions.RefreshData) { IsBackground = true };
                    ((Thread)context.Application["HdUpdateThread"]).Start(context);
                }

                // This second refresh thread always starts, whatever the settings say.
                context.Application["HdUpdateThread2"] = new Thread(HelpdeskActions.RefreshCacheData) { IsBackground = true };
                ((Thread)context.Application["HdUpdateThread2"]).Start(context);

                //Generate color png's
                string outputpath = context.Server.MapPath("~/images/dynamic");
                // images/dynamic is rebuilt at every start: each existing file is deleted, then
                // one 16 by 16 PNG is written per color key, named after the key.
                if (!Directory.Exists(outputpath))
                {
                    Directory.CreateDirectory(outputpath);
                }
                var info = new DirectoryInfo(outputpath);
                foreach (FileInfo f in info.GetFiles())
                {
                    f.Delete();
                }
                string[] keys = LSColors.MetroColors1();
                string[] values = LSColors.MetroColors2();
                // keys and values are paired by index, so MetroColors2 must have at least as many
                // entries as MetroColors1.
                for (int f = 0; f < keys.Length; f++)
                {
                    using (var img = ThumbImage.MakeColoredImage(keys[f], values[f], 16, 16))
                    {
                        img.Save(context.Server.MapPath("~/images/dynamic/" + keys[f] + ".png"));
                    }
                }

                // httpsPort starts empty and is filled only from an IIS Express config below.
                using (DataTable forceHttpsTable = DB.ExecuteDataset("SELECT TOP 1 ForceHttps FROM tsysconfig"))
                {
                    DataRow forceHttpsRow = forceHttpsTable.Rows[0];

                    HttpContext.Current.Application["forceHttps"] = (bool)forceHttpsRow["ForceHttps"];
                    HttpContext.Current.Application["httpsPort"] = "";
                }

                // Runs only when HTTPS is forced and an IISExpress.config sits one folder above
                // the base directory; it takes the port from the first https binding.
                if ((bool)HttpContext.Current.Application["forceHttps"] && File.Exists(AppDomain.CurrentDomain.BaseDirectory + "..\\IISExpress\\IISExpress.config"))
                {
                    string iisconfig;
                    using (var sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "..\\IISExpress\\IISExpress.config"))
                    {
                        iisconfig = sr.ReadToEnd();
                        // The search runs on a lowercased copy while the cut is made on the
                        // original text; ToLowerInvariant keeps the length, so the indexes line
                        // up.
                        int httpsIndex = iisconfig.ToLowerInvariant().IndexOf("<binding protocol=\"https\"", StringComparison.Ordinal);
                        if (httpsIndex >= 0)
                        {
                            iisconfig = iisconfig.Remove(0, httpsIndex);
                            int endIndex = iisconfig.ToLowerInvariant().IndexOf(">", StringComparison.Ordinal);
                            iisconfig = iisconfig.Remove(endIndex, iisconfig.Length - endIndex);
                            // Worked example: the cut text reads <binding protocol="https"
                            // bindingInformation="*:44300:localhost" /, and splitting its first
                            // line on ':' gives three parts, the second being 44300, which becomes
                            // httpsPort.
                            string[] bindingInfo = iisconfig.Split('\n')[0].Split(':');

                            if (!String.IsNullOrWhiteSpace(bindingInfo[1]))
                            {
                                HttpContext.Current.Application["httpsPort"] = bindingInfo[1];
                            }
                        }
                    }
                }
                // Ensures at least one asset of type 66 exists. If none does, one named "Default
                // location" is inserted with a new GUID as AssetUnique, plus a matching
                // tblAssetCustom row with State 1 and the current time.
                if ((int)DB.ExecuteScalar("SELECT count(1) FROM tblAssets WHERE Assettype = 66") == 0)
                {
                    int iD;
                    DB.ExecuteInsert("INSERT tblAssets (Assettype, AssetUnique, AssetName) VALUES (66,@p1,@p2)",
                        out iD, DB.NewDBParameter("@p1", Guid.NewGuid().ToString()), DB.NewDBParameter("@p2", "Default location"));
                    DB.ExecuteNonQuery("INSERT tblAssetCustom (AssetID, State, Lastchanged) VALUES (@AssetID,@State,@Lastchanged)",
                        DB.NewDBParameter("@AssetID", iD), DB.NewDBParameter("@State", 1), DB.NewDBParameter("@Lastchanged", DateTime.Now));
                }
                // Both conversions run before the KBArticle cache is filled, so that fill reads
                // the articles after conversion.
                GlobalActions.KnowledgebaseFilesConversion();
                GlobalActions.HelpdeskTicketsToKnowledgebaseEmbeddedImagesConversion();
                CacheController.FillCache(new List<CacheItem>{ CacheItem.KBArticle }, lockRequest:true);
            }
            catch (Exception ex)
            {
                ErrorLogging.LogToFile(ex, "Application_Start");
            }
        }

        /// <summary>
        /// Runs once per new session. The certificate check, when enabled, comes first and can end
        /// the request with a redirect. Authenticated users and api.aspx requests then go to
        /// ContinueSessionStart. Other requests only store a login return URL and are redirected;
        /// ContinueSessionStart is internal and takes credentials, and Application_Error calls it
        /// as well.
        /// </summary>
        public static void Session_Start(object sender, EventArgs e)
        {
            ErrorLogging.Info("Global.Session_Start()");
            try
            {
                HttpContext context = HttpContext.Current;

                // Make sure that user's session properties are not shared
                context.Session["newSession"] = true;

                // The flags are set only when the response already carries the session cookie;
                // Secure is added only for HTTPS requests, so plain HTTP sessions keep working.
                if (context.Response.Cookies["ASP.NET_SessionId"] != null)
                {
                    // Prevent the use of client-side script to access the session ID cookie.
                    context.Response.Cookies["ASP.NET_SessionId"].HttpOnly = true;
                    if (context.Request.IsSecureConnection)
                    {
                        // Set the ASP.NET cookie to secure
                        context.Response.Cookies["ASP.NET_SessionId"].Secure = true;
                    }
                }

                try
                {
                    // Only the exact value "1" turns the check on. Outcomes: the issuer is not
                    // listed gives containsthumb, the subject is not listed gives containssubject,
                    // and any exception gives main.
                    if (System.Configuration.ConfigurationManager.AppSettings["RequiresCertificate"] == "1")
                    {
                        // A request with no client certificate, a certificate whose chain does not
                        // build as valid, or settings that are missing, throws here. The catch below
                        // then sends the user to the main invalid-certificate page.
                        var certificate = new X509Certificate2(context.Request.ClientCertificate.Certificate);

                        // Builds the chain in the machine context. Offline revocation mode checks
                        // only revocation data that is already cached and never goes to the
                        // network.
                        var chain = new X509Chain(true);
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.Offline;
                        if (!chain.Build(certificate))
                            throw new CryptographicException("The client certificate's chain is not valid.");

                        // Spaces are removed, then the value is split on ',' or ';' and matched
                        // without regard to case; for example "AB12, cd34;EF56" gives the set
                        // AB12, cd34, EF56.
                        var permittedIssuerThumbprints = new HashSet<string>(System.Configuration.ConfigurationManager.AppSettings["ClientCertificateIssuerThumbprints"].Replace(" ", "").Split(new[] { ',', ';' }), StringComparer.OrdinalIgnoreCase);
                        var allowedSubjects = new HashSet<string>(System.Configuration.ConfigurationManager.AppSettings["AllowedCertificates"].Replace(" ", "").Split(new[] { ',', ';' }), StringComparer.OrdinalIgnoreCase);

                        // Element 0 of the chain is the client certificate itself, so element 1 is
                        // its direct issuer. Only that issuer's thumbprint is compared with the
                        // list, not the root.
                        if (!permittedIssuerThumbprints.Contains(chain.ChainElements[1].Certificate.Thumbprint))
                        {
                            context.Response.Redirect(General.PathPrefix() + "invalidcertificate.aspx?containsthumb", true);
                            return;
                        }
                        else if (!allowedSubjects.Contains(certificate.Subject))
                        {
                            context.Response.Redirect(General.PathPrefix() + "invalidcertificate.aspx?containssubject", true);
                            return;
                        }

                        // The subject is stored only after both checks pass.
                        context.Session["x509Subject"] = certificate.Subject;
                    }
                }
                catch
                {
                    context.Response.Redirect(General.PathPrefix() + "invalidcertificate.aspx?main", true);
                    return;
                }

                // The api.aspx test below runs on a lowercased copy, so it matches any letter
                // case, while the login.aspx test checks the path as written.
                string requestAbsoluteUri = HttpContext.Current.Request.Url.AbsoluteUri;

                if (!HttpContext.Current.User.Identity.IsAuthenticated && !requestAbsoluteUri.ToLowerInvariant().Contains("api.aspx"))
                {
                    // No return URL is stored and no redirect happens for the login page itself;
                    // the session then stays without a WebUser until ContinueSessionStart runs
                    // from elsewhere.
                    if (!context.Request.Url.AbsolutePath.Contains("login.aspx"))
                    {
                        // force message: Redirect after login at request of not authenticated user
                        HttpContext.Current.Response.Expires = -1;
                        // The requested URL is saved per session; Session_End removes it unless
                        // the end is manual. Expires -1 stops the browser from caching the
                        // redirect response.
                        HelpdeskActions.SetLoginReturn(requestAbsoluteUri);
                        // endResponse is false, so the handler ends normally instead of stopping
                        // the request with a thread abort.
                        context.Response.Redirect(General.PathPrefix() + "login.aspx", false);
                    }
                }
                else
                {
                    ContinueSessionStart();
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogToFile(ex, "Session_Start");
            }
        }

        /// <summary>
        /// Per-session loop: about every 60 seconds it refreshes that session's WebUser cache,
        /// until its own managed thread ID appears in TerminateThreads. Because the check runs only
        /// between sleeps, a stop request takes effect up to a minute later.
        /// </summary>
        private static void Refresh(string sessionID, WebUser user)
        {
            try
            {
                while (!((Dictionary<int, Thread>)CacheController.GetFromCache(CacheItem.TerminateThreads)).ContainsKey(Thread.CurrentThread.ManagedThreadId))
                {
                    try
                    {
                        ((ConcurrentDictionary<string, WebUser>)CacheController.GetFromCache(CacheItem.WebUsers))[sessionID].Cache.RefreshCache(sessionID, false);
                    }
                    catch (Exception ex)
                    {
                        // The check compares exact types, so exceptions of a type derived from
                        // CustomException are still logged.
                        if (ex.GetType() != typeof(CustomException))
                        {
                            ErrorLogging.LogToFile(ex);
                        }
                    }

                    Thread.Sleep(60000);
                }
            }
            catch (Exception ex)
            {
                if (ex.GetType() != typeof(CustomException))
                {
                    ErrorLogging.LogToFile(ex);
                }
            }

            try
            {
                // The thread removes its own ID under the lock. Otherwise a later thread that
                // reuses the same managed ID would find it there and stop on its first check.
                lock (CacheController.GetFromCache(CacheItem.TerminateThreads_lock))
                {
                    ((Dictionary<int, Thread>)CacheController.GetFromCache(CacheItem.TerminateThreads)).Remove(Thread.CurrentThread.ManagedThreadId);
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogToFile(ex);
            }
        }

        /// <summary>
        /// Builds the state a session needs. Page requests get a full WebUser with a cookie, a
        /// database user, agent settings, KB category access, a ticket summary and a Refresh
        /// thread. Requests whose URL contains api.aspx only get an "API" WebUser registered under
        /// the session ID. Failures are logged at several levels, so later steps can run even when
        /// earlier ones failed.
        /// </summary>
        internal static void ContinueSessionStart(string domain = null, string username = null, string password = null)
        {
            try
            {
                HttpContext context = HttpContext.Current;
                License license = (License)CacheController.GetFromCache(CacheItem.License);
                var requestAbsoluteUri = context.Request.Url.AbsoluteUri;
                string sessionid = context.Session.SessionID;

                if (!requestAbsoluteUri.ToLowerInvariant().Contains("api.aspx"))
                {
                    WebUser user;
                    // All three credentials must be non-empty. For example, a domain and user name
                    // with an empty password still give new WebUser().
                    if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(domain) || string.IsNullOrEmpty(username))
                    {
                        user = new WebUser();
                    }
                    else
                    {
                        user = new WebUser(domain, username, password);
                    }

                    try
                    {
                        // The session and the WebUsers cache refer to the same instance, so
                        // changes made through one are seen through the other.
                        context.Session["Webuser"] = user;
                        ((ConcurrentDictionary<string, WebUser>)CacheController.GetFromCache(CacheItem.WebUsers))[context.Session.SessionID] = user;

                        // Holds the user's language as its integer enum value. An expiry of
                        // DateTime.MaxValue keeps the cookie on the client indefinitely, HttpOnly
                        // hides it from script, and Secure is set only on HTTPS.
                        var cookie = new HttpCookie("UserSettings");
                        cookie["language"] = ((int)user.Lang).ToString();
                        cookie.Expires = DateTime.MaxValue;
                        if (context.Request.IsSecureConnection)
                        {
                            cookie.Secure = true;
                        }
                        cookie.HttpOnly = true;

                        context.Response.Cookies.Add(cookie);
                    }
                    catch (Exception ex)
                    {
                        ErrorLogging.LogToFile(ex, "WebUsers");
                    }

                    // The lock object is created together with the ordered dictionary of open
                    // tickets it guards.
                    context.Session["lock_opentickets"] = new Object();
                    context.Session["opentickets"] = new OrderedDictionary();

                    context.Session["browser"] = "0";

                    context.Session["browserdeprecationshown"] = false;

                    // The flag is set only when a custom page file exists under
                    // helpdesk\CustomPages.
                    if (System.IO.File.Exists(context.Server.MapPath("~") + "helpdesk\\CustomPages\\CustomPage.aspx"))
                    {
                        context.Session["custompage.aspx"] = 1;
                    }

                    // get user of the session
                    object lockds = context.Application["lock_runningSessions"];
                    bool lockdstake = false;
                    try
                    {
                        // Monitor.Enter with a ref flag means the finally releases the lock only
                        // if it was actually taken.
                        Monitor.Enter(lockds, ref lockdstake);

                        var users =
                            (Dictionary<string, WebUser>)context.Application["runningSessions"];
                        // Any older entry for this session ID is removed first, because
                        // Dictionary.Add throws on a duplicate key; the newest WebUser therefore
                        // always wins.
                        if (users.ContainsKey(sessionid))
                        {
                            users.Remove(sessionid);
                        }
                        users.Add(sessionid, user);
                        context.Application["runningSessions"] = users;
                    }
                    finally
                    {
                        if (lockdstake)
                        {
                            Monitor.Exit(lockds);
                        }
                    }

                    var isNewUser = false;

                    // An existing helpdesk user is matched on user name and domain together; when
                    // one is found, no database changes happen in this block.
                    using (DataTable usersUserNameExists = DB.ExecuteDataset("SELECT TOP 1 userid FROM htblusers WHERE username=@username AND userdomain=@userdomain",
                        DB.NewDBParameter("@username", user.UserName), DB.NewDBParameter("@userdomain", user.UserDomain)))
                    {
                        int usid;
                        if (usersUserNameExists.Rows.Count != 0)
                        {
                            usid = int.Parse(usersUserNameExists.Rows[0]["userid"].ToString());
                        }
                        else
                        {
                            // isNewUser is true only when tsysWebusers holds no user other than
                            // the two Unauthenticated entries and this user's own domain\name,
                            // which means the first real user of the site.
                            isNewUser = DB.ExecuteScalar(
                                @"SELECT COUNT(PageID) FROM tsysWebusers WHERE Username <> '.\Unauthenticated' AND Username <> '..\Unauthenticated' AND Username <> @username",
                                DB.NewDBParameter("@username", user.UserDomain + "\\" + user.UserName))
                                                .ToString() == "0";
                            // Even the first user becomes an agent only when the license allows
                            // it: with LicensedAgents 3 and 3 active agents the answer is false,
                            // with 4 licensed it is true, and during an agent trial it is always
                            // true.
                            if (isNewUser)
                            {
                                // Check if we can allow new users to be added as NuS

                                // First determine the number of agents currently in use
                                int numOfAgents = (int)DB.ExecuteScalar(@"SELECT COUNT(agentid) FROM htblagents INNER JOIN htblusers ON htblusers.userid = htblagents.userid WHERE (active = 1) AND htblusers.userid > 0");

                                // If we have more licensed agents and / or we're in the trial period, it's okay to add the user! (and set to admin in that case)
                                isNewUser = license.AgentTrial || license.LicensedAgents > numOfAgents;
                            }
                            // The user row is created whether or not isNewUser holds; isNewUser
                            // only decides whether MakeUserAdmin follows.
                            usid = AddNewUserToDatabase(user);
                            // MakeUserAdmin works on the current user's id, so it is set first.
                            User.Current().UserID = usid;
                            // UpdateClient runs once before MakeUserAdmin and again after it,
                            // since MakeUserAdmin changes the user's role and agent rows.
                            ClientController.UpdateClient(usid);
                            if (isNewUser)
                            {
                                MakeUserAdmin();
                            }
                            ClientController.UpdateClient(usid);
                        }
                        // Sets the current user's ID in both branches, whether the user row was
                        // found or newly created.
                        User.Current().UserID = usid;
                    }

                    // When the agent has no htblagentconfig row, one is inserted and a row is also
                    // added to the table read into memory. The session's agentconfig therefore
                    // always has a row 0.
                    if (user.IsAgent())
                    {
                        var userSettings = DB.ExecuteDataset("SELECT * FROM htblagentconfig WHERE agentid = @p1", DB.NewDBParameter("@p1", User.Current().AgentID));
                        if (userSettings.Rows.Count == 0)
                        {
                            DB.ExecuteNonQuery("INSERT htblagentconfig ([agentid],[emailonassigned],[emailonagentupdate],[emailonclientupdate],[emailonstatechange],[emailonmyupdate],[emailoncreation]) VALUES (@p1,0,0,0,0,0,0)", DB.NewDBParameter("@p1", User.Current().AgentID));
                            userSettings.Rows.Add(userSettings.NewRow());
                            foreach (DataColumn column in userSettings.Columns)
                            {
                                userSettings.Rows[0][column.ColumnName] = 1;
                            }
                        }
                        context.Session["agentconfig"] = userSettings;
                    }

                    // Create KB category CLIENT overview
                    var kbCategories = new Dictionary<int, bool>();
                    try
                    {
                        foreach (KeyValuePair<int, KBCategory> kv in KBCategoryController.GetClonedCachedKbCategories())
                        {
                            // Users with EditConfiguration get every category marked true.
                            if (User.Current().IsInRole(Permission.EditConfiguration))
                            {
                                // Admins & agents get everything
                                kbCategories.Add(kv.Value.KBCatergoryID, true);
                            }
                            else
                            {
                                // Otherwise, when none of the agent's teams has an entry for the
                                // category, its UserAccess flag decides. When a team entry exists,
                                // the category is restricted unless some team's entry is true.
                                var isRestricted = kv.Value.UserAccess;
                                // Worked cases: UserAccess false and no team entries leaves the
                                // category out of the dictionary; a team entry of false gives
                                // false; any team entry of true gives true and stops the search at
                                // that team.
                                if (User.Current().IsAgent())
                                {
                                    // Check if we can find at least one tile which grants access for the agent in the team for the KB category
                                    foreach (Team team in AgentController.GetCachedAgent(User.Current().AgentID).Teams.Values)
                                    {
                                        if (kv.Value.TeamAccess.ContainsKey(team.TeamID))
                                        {
                                            // There's a team template set, so at least check with the team template
                                            isRestricted = true;
                                            if (kv.Value.TeamAccess[team.TeamID])
                                            {
                                                kbCategories.Add(kv.Value.KBCatergoryID, true);
                                                isRestricted = false;
                                                break; // Found a valid team
                                            }
                                        }
                                    }
                                }
                                if (isRestricted)
                                {
                                    // User doesn't have access
                                    kbCategories.Add(kv.Value.KBCatergoryID, false);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLogging.LogToFile(ex, "KBCategory");
                    }

                    // Stored even when building it failed part way, so it may hold only the
                    // categories handled before the error.
                    context.Session["kbcategories"] = kbCategories;

                    // The sort setting is read by the user ID set above, so this must run after
                    // the user lookup or insert.
                    User.Current().TicketsSort = DB.ExecuteScalar("SELECT ticketssort FROM htblusers WHERE userid = @p1", DB.NewDBParameter("@p1", User.Current().UserID)).ToString();
                    HelpdeskActions2.SetCustomFiltersInSession(false);

                    HelpdeskActions2.SetPrevTabs(0);

                    context.Session["lock_helpdeskcache"] = new object();

                    // Runs for agents whose session has no ticket summary yet. When the database
                    // has no saved row, a default is built: last 7 days up to today, sorted by
                    // last contact descending, 100 rows, and filtered to the agent's own ID.
                    if (user.IsAgent() && context.Session["ticketssummary"] == null)
                    {
                        var ticketsSummation = DB.ExecuteDataset("SELECT TOP 1 * FROM htblticketssummary WHERE userid = @p1", DB.NewDBParameter("@p1", User.Current().UserID));
                        if (ticketsSummation.Rows.Count == 0)
                        {
                            DataRow ts = ticketsSummation.NewRow();
                            ts["customtime"] = false;
                            ts["standardtime"] = (int)DateRange.Week;
                            ts["time1"] = DateTime.Today.AddDays(-7);
                            ts["time2"] = DateTime.Today;
                            ts["endtoday"] = true;
                            ts["agents"] = User.Current().AgentID;
                            ts["sort"] = (int)TicketSort.LastContact;
                            ts["order"] = (int)SortOrder.Descending;
                            ts["amount"] = 100;
                            ticketsSummation.Rows.Add(ts);
                        }
                        // The page column exists only in memory and starts at 1 whether the row
                        // came from the database or from the defaults.
                        ticketsSummation.Columns.Add("page", typeof(int));
                        ticketsSummation.Rows[0]["page"] = 1;
                        context.Session["ticketssummary"] = ticketsSummation;
                    }

                    // SET TIMEOUT FOR SESSIONID
                    var t = new Thread(() => Refresh(sessionid, user)) { IsBackground = true, CurrentCulture = CultureInfo.InvariantCulture };

                    // Add running session to application
                    object lockrfTher = context.Application["lock_refreshThreads"];
                    // Lock order here is lock_refreshThreads, then TerminateThreads_lock, which is
                    // the same order Session_End uses inside its own nesting.
                    bool lockrfTherTake = false;
                    try
                    {
                        Monitor.Enter(lockrfTher, ref lockrfTherTake);

                        var thrds =
                            (Dictionary<string, Thread>)CacheController.GetFromCache(CacheItem.RefreshThreads);
                        // An older refresh thread for the same session is told to stop through
                        // TerminateThreads and then dropped from the map, so each session keeps
                        // one active refresh thread.
                        if (thrds.ContainsKey(sessionid))
                        {
                            lock (CacheController.GetFromCache(CacheItem.TerminateThreads_lock))
                            {
                                try
                                {
                                    ((Dictionary<int, Thread>)CacheController.GetFromCache(CacheItem.TerminateThreads))[thrds[sessionid].ManagedThreadId] = thrds[sessionid];
                                }
                                catch (Exception ex)
                                {
                                    ErrorLogging.LogToFile(ex, "TerminateThreads");
                                }
                            }
                            thrds.Remove(sessionid);
                        }
                        // The new thread starts with invariant culture and as a background thread,
                        // and is stored under the session ID while the lock is still held.
                        t.Start();
                        thrds[sessionid] = t;
                    }
                    finally
                    {
                        if (lockrfTherTake)
                        {
                            Monitor.Exit(lockrfTher);
                        }
                    }

                    if (User.Current().IsInRole(Permission.EditReports))
                    {
                        string buildersql;
                        EditReport.GetUserQueryBuilder(out buildersql);
                    }
                }
                else
                {
                    try
                    {
                        // API sessions get no cookie, no database user, no refresh thread and no
                        // per-session lists; they are only registered in the session, WebUsers and
                        // runningSessions.
                        var user = new WebUser("API");

                        context.Session["Webuser"] = user;
                        ((ConcurrentDictionary<string, WebUser>)CacheController.GetFromCache(CacheItem.WebUsers))[context.Session.SessionID] = user;

                        // get user of the session
                        object lockds = context.Application["lock_runningSessions"];
                        bool lockdstake = false;
                        try
                        {
                            Monitor.Enter(lockds, ref lockdstake);

                            var users =
                                (Dictionary<string, WebUser>)context.Application["runningSessions"];
                            if (users.ContainsKey(sessionid))
                            {
                                users.Remove(sessionid);
                            }
                            users.Add(sessionid, user);
                            context.Application["runningSessions"] = users;
                        }
                        finally
                        {
                            if (lockdstake)
                            {
                                Monitor.Exit(lockds);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLogging.LogToFile(ex, "WebUsers");
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogToFile(ex, "ContinueSessionStart");
            }
        }

        /// <summary>
        /// Sequence: a LoggedOutException redirects to login and stops. Otherwise the HTTP code
        /// comes from the outer HttpException (default 500), and 500s may get a database error
        /// number. The failure is logged unless filtered. A connection and schema check can replace
        /// the exception, then a full HTML page or a bare fragment is written with the status code.
        /// Finally the session may be completed through ContinueSessionStart.
        /// </summary>
        public static void Application_Error(object sender, EventArgs e)
        {
            string msg;
            HttpContext context = HttpContext.Current;
            context.Application["error"] = null;

            // GetBaseException returns the innermost exception, so the type checks and the message
            // shown below use the root cause and not an HttpUnhandledException wrapper.
            Exception ex = context.Server.GetLastError().GetBaseException();
            ErrorLogging.Error(ex);

            // Exact type match: an exception type derived from LoggedOutException takes the normal
            // error path instead.
            if (ex.GetType() == typeof(LoggedOutException))
            {
                // force message: Redirect after login at request of not authenticated user
                HttpContext.Current.Response.Expires = -1;
                HttpContext.Current.Response.Redirect(General.PathPrefix() + "login.aspx", false);
                context.Server.ClearError();
                return;
            }

            int innerCode;
            int httpCode = 500;
            innerCode = 0;
            bool allowStackTrace;


            // The HTTP code is read from the outer exception, so a wrapped HttpException deeper in
            // the chain leaves the code at 500.
            var error = context.Server.GetLastError() as HttpException;
            if (error != null)
            {
                httpCode = error.GetHttpCode();
            }

            // Only 500s look for a database error number: SqlException.Number for SQL Server or
            // SqlCeException.NativeError for the compact engine. The empty catch covers a missing
            // IsSqlServer entry, because unboxing null to bool throws.
            if (httpCode == 500)
            {
                try
                {
                    if ((bool)HttpContext.Current.Application["IsSqlServer"])
                    {
                        var exc = ex as System.Data.SqlClient.SqlException;
                        if (exc != null)
                        {
                            // https://msdn.microsoft.com/en-us/library/cc645603.aspx
                            innerCode = exc.Number;
                        }
                    }
                    else
                    {
                        var exc = ex as System.Data.SqlServerCe.SqlCeException;
                        if (exc != null)
                        {
                            // https://msdn.microsoft.com/en-us/library/ms374195(v=sql.110).aspx
                            innerCode = exc.NativeError;
                        }
                    }
                }
                catch
                {}
            }

            if (context.Application["webversion"] == null) {
                try {
                    context.Application["webversion"] = General.GetWebversion(false);
                }
                catch { }
            }
            string msgConnStr;

            // Checks the outer exception, not the base one.
            if (IsMaxRequestExceededException(context.Server.GetLastError()))
            {
                context.Server.ClearError();
                string url = HttpContext.Current.Request.Url.AbsoluteUri;
                context.Response.Write("The file is too big to upload to the webserver. Maximum file size is " + context.Application["MaxFileSize"] + "MB.");
                context.Response.Redirect(url + "&error=The file is too big to upload to the webserver. Maximum size is " + context.Application["MaxFileSize"] + "MB.");
            }

            string eventLogPath = context.Server.MapPath("~/") + "App_Data";
            if (!Directory.Exists(eventLogPath))
            {
                Directory.CreateDirectory(eventLogPath);
            }

            // 404s and 400s are never logged, nor are HttpExceptions wrapping a CustomException or
            // redirect-after-headers failures. Application.Lock serialises log writes across
            // concurrent failing requests.
            if (httpCode != 404 && httpCode != 400)
            {
                if (!(error != null && error.InnerException is CustomException))
                {
                    if (ex.Message != "Cannot redirect after HTTP headers have been sent.")
                    {
                        context.Application.Lock();
                        ErrorLogging.LogToFile(ex);
                        context.Application.UnLock();
                    }
                }
            }

            // allowStackTrace and hidestack are worked out separately: hidestack also hides the
            // technical details block, while allowStackTrace affects only the stack trace shown
            // for codes other than 500.
            allowStackTrace = true;
            bool hidestack = false;
            if ((string)context.Application["hidestack"] == "1")
            {
                allowStackTrace = false;
                hidestack = true;
            }

            if (context.Server.GetLastError() is HttpRequestValidationException)
            {
                allowStackTrace = false;
            }

            // The error is cleared before the custom body is written so ASP.NET does not replace
            // it with its own error page.
            context.Server.ClearError();

            context.Response.Clear();
            context.Response.StatusCode = httpCode;

            bool connectioncheck = false;
            msgConnStr = "";
            msg = "";
            if (httpCode == 500)
            {
                // With no database error number and an empty cached connection string, the
                // connection-string message is chosen; otherwise the number picks the text, for
                // example 18456 gives the login-failed message and 0 with a connection string set
                // falls to the default.
                if (innerCode == 0 && string.IsNullOrEmpty((string)CacheController.GetFromCache(CacheItem.ConnectionString)))
                {
                    msg = @"<p>There seems to be a problem with your database connectionstring. You can verify and fix this setting using <b>ConfigEditor.exe</b>, located in Program Files (x86)\Ralvorix\Tools. More info about this tool can be found in <a href=""https://www.ralvorix.com/kb/211/how-to-use-the-configeditor-tool.html"" target=""_blank"">this knowledge base article</a>.</p>";
                }
                else
                {
                    switch (innerCode)
                    {
                        case 18456: // Login failed for user 'ralvorixuser'.
                            msg = @"<p>The Ralvorix web console is unable to connect to the database with the user specified in your configuration files. Please follow the instructions in <a href=""http://www.ralvorix.com/kb/173/login-failed-for-user-ralvorixuser.html"" target=""_blank"">this knowledge base article</a> to resolve this issue.</p>";
                            break;

                        case -1:
                            msg = @"<p>The Ralvorix web console is unable to connect to the SQL Server instance hosting the Ralvorix database. Please follow the instructions in <a href=""http://www.ralvorix.com/kb/174/a-network-related-or-instance-specific-error-occurred.html"" target=""_blank"">this knowledge base article</a> to resolve this issue.</p>";
                            break;

                        case 25009: // The file BLAH could not be found.
                        case 25046: // Cannot autogenerate the database.
                            msg = @"<p>The Ralvorix database file cannot be found. Please make sure the path to the file is correct. This can be verified by using <b>ConfigEditor.exe</b>, located in Program Files (x86)\Ralvorix\Tools. More info about this tool can be found in <a href=""https://www.ralvorix.com/kb/211/how-to-use-the-configeditor-tool.html"" target=""_blank"">this knowledge base article</a>.</p>";
                            break;

                        case 25017: // The Data file is corrupt.
                            msg = @"<p>The Ralvorix database is corrupt. Please follow the instructions in <a href=""http://www.ralvorix.com/kb/65/How-to-repair-a-corrupt-SQL-Compact-database.html"" target=""_blank"">this knowledge base article</a> to resolve this issue.</p>";
                            break;

                        case 25104:
                            msg = @"<p>The Ralvorix database has reached the size limit imposed by Microsoft for SQL Compact and SQL Server Express databases. Please follow the instructions in <a href=""http://www.ralvorix.com/kb/147/clearing-tables-to-free-up-space-and-improve-performance.html"" target=""_blank"">this knowledge base article</a> to resolve this issue.</p>";
                            msg += @"<br/><p>If this issue persists, please contact <a href=""mailto:support@ralvorix.com"">support@ralvorix.com</a> and provide:</p>";
                            msg += @"<ul style=""padding: 0px; margin-left: 35px;""><li>A screenshot of this error message. Include your entire browser window.</li>";
                            msg += @"<li>Program Files (x86)\Ralvorix\Service\Errorlog.txt, as present on your Ralvorix server.</li>";
                            msg += @"<li>If it exists, the error log present in Program Files (x86)\Ralvorix\Website\App_Data.</li>";
                            msg += @"<li>Program Files (x86)\Ralvorix\Service\Ralvorixservice.exe.config.</li>";
                            msg += @"<li>Program Files (x86)\Ralvorix\Website\web.config.</li></ul>";
                            break;

                        case 25118:
                            msg = @"<p> Internal error: Cannot open the shared memory region. Please try restarting your Ralvorix Service. Info on how to restart your Ralvorix Service can be found in <a href=""https://www.ralvorix.com/kb/186/update-in-progress.html"" target=""_blank"">this knowledge base article</a>.</p>";
                            break;

                        default:
                            msg = @"<p>An unexpected error occurred. To troubleshoot this issue, please contact <a href=""mailto:support@ralvorix.com"">support@ralvorix.com</a> and provide:</p>";
                            msg += @"<ul style=""padding: 0px; margin-left: 35px;""><li>A screenshot of this error message. Include your entire browser window.</li>";
                            msg += @"<li>Program Files (x86)\Ralvorix\Service\Errorlog.txt, as present on your Ralvorix server.</li>";
                            msg += @"<li>Program Files (x86)\Ralvorix\Website\App_Data\web_errorlog.txt</li>";
                            msg += @"<li>Program Files (x86)\Ralvorix\Service\Ralvorixservice.exe.config.</li>";
                            msg += @"<li>Program Files (x86)\Ralvorix\Website\web.config.</li></ul>";
                            break;
                    }
                }
            }

            var errorcode = 0;
            // Runs for every status code, 404s included. A failed connection test always replaces
            // the exception with a connection message and marks it as markup; it also replaces the
            // friendly text only for error code 25104 or a network-related message. A working
            // connection with an older schema gives the schema-update message.
            if (!DB.Connectionsuccess(out msgConnStr, out errorcode))
            {
                if (errorcode == 25104)
                {
                    msg = @"<p>The Ralvorix database has reached the size limit imposed by Microsoft for SQL Compact and SQL Server Express databases. Please follow the instructions in <a href=""http://www.ralvorix.com/kb/147/clearing-tables-to-free-up-space-and-improve-performance.html"" target=""_blank"">this knowledge base article</a> to resolve this issue.</p>";
                    msg += @"<br/><p>If this issue persists, please contact <a href=""mailto:support@ralvorix.com"">support@ralvorix.com</a> and provide:</p>";
                    msg += @"<ul style=""padding: 0px; margin-left: 35px;""><li>A screenshot of this error message. Include your entire browser window.</li>";
                    msg += @"<li>Program Files (x86)\Ralvorix\Service\Errorlog.txt, as present on your Ralvorix server.</li>";
                    msg += @"<li>If it exists, the error log present in Program Files (x86)\Ralvorix\Website\App_Data.</li>";
                    msg += @"<li>Program Files (x86)\Ralvorix\Service\Ralvorixservice.exe.config.</li>";
                    msg += @"<li>Program Files (x86)\Ralvorix\Website\web.config.</li></ul>";
                }
                else if (msgConnStr.ToLower().Contains("network-related or instance-specific"))
                {
                    msg = @"<p>The Ralvorix web console is unable to connect to the SQL Server instance hosting the Ralvorix database. Please follow the instructions in <a href=""http://www.ralvorix.com/kb/174/a-network-related-or-instance-specific-error-occurred.html"" target=""_blank"">this knowledge base article</a> to resolve this issue.</p>";
                }
                ex = new Exception("<div>SQL Error: Cannot connect to database.</br>" + msgConnStr + "</br></br><b><u>If you receive this message after upgrading, the database upgrade is most likely still in progress, Please wait!</u></b></div>");
                connectioncheck = true;
            }
            else if (!DB.IsVersion50())
            {
                ex = new Exception("<div>SQL Schema update in progress.</br>" + msgConnStr + "</br></br><b><u>The database upgrade is still in progress, Please wait!</u></b></div>");
                connectioncheck = true;
            }

            // Besides these two cases, request validation errors and the hidestack setting also
            // block the stack trace.
            if (ex.Message.Contains("Invalid AssetID detected"))
            {
                allowStackTrace = false;
            }

            if (httpCode == 404)
            {
                allowStackTrace = false;
            }

            var output = new StringBuilder();

            // Widget requests carrying an action parameter, and reportjson.aspx requests, get only
            // the inner fragment without the html, head and body wrapper.
            bool addHtmlStructure = true;
            if (context.Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("widgets") && context.Request["action"] != null)
            {
                addHtmlStructure = false;
            }
            else if (context.Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("reportjson.aspx"))
            {
                addHtmlStructure = false;
            }

            if (addHtmlStructure)
            {
                output.Append(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd""><html xmlns=""http://www.w3.org/1999/xhtml""><head runat=""server""><title>Ralvorix - Error</title><link href=""" + General.PathPrefix() + @"css/error.css"" rel=""stylesheet"" type=""text/css"" /></head><body>");
            }
            output.Append(@"<div class='errorContainer'><div id=""errorpage"" style=""width: 100%""><img src=""" + General.PathPrefix() + @"images/ralvorix.png"" style=""margin-bottom: 4px;""/><h1 style=""margin-bottom: 4px;"">Webserver Error</h1><strong style=""font: 15px arial,sans-serif; color: grey;"">");
            // The link target is URL-encoded and the visible text HTML-encoded, so the requested
            // URL is never put into the page as raw markup.
            output.Append("<a href=\"" + HttpUtility.UrlEncode(context.Request.Url.ToString()) + "\">" + HttpUtility.HtmlEncode(context.Request.Url.ToString()) + "</a>");
            output.Append("</strong><div style=\"float: left; width: 100%; margin-top: 10px;line-height:24px;\">");
            // 500s show the chosen friendly text plus the details block unless hidestack is set;
            // other codes show a generic contact note, the details and, when allowed, the stack
            // trace and target. Messages built by the connection check contain their own tags and
            // are appended as they are; all others are HTML-encoded.
            if (httpCode == 500)
            {
                output.Append("<div style=\"background-color: #FFFFB9; padding: 15px; border-radius: 6px; margin-top: 5px;\">" + msg + "</div>");
                if (ex.Message != "" && !hidestack)
                {
                    output.Append(@"<div style=""background-color: #FFFFE1; padding: 15px; border-radius: 6px; margin-top: 20px; min-height: 75px;""><b>Technical details:</b><br style=""margin-bottom: 10px;""/><img src=""" + General.PathPrefix() + @"images/bug.png"" style=""float: left;margin-right:4px;"" />" + (connectioncheck ? ex.Message : HttpUtility.HtmlEncode(ex.Message)) + @"</div>");
                }
            }
            else
            {
                output.Append(@"<div style=""background-color: #FFFFB9; padding: 15px; border-radius: 6px; margin-top: 5px;"">Please contact <a href=""mailto:support@ralvorix.com"">support@ralvorix.com</a> for technical assistance about this problem. <br /></div>");
                if (!hidestack)
                {
                    output.Append(@"<div style=""background-color: #FFFFE1; padding: 15px; border-radius: 6px; margin-top: 20px; min-height: 75px;""><b>Technical details:</b><br style=""margin-bottom: 10px;""/><img src=""" + General.PathPrefix() + @"images/bug.png"" style=""float: left;margin-right:4px;"" />" + (connectioncheck ? ex.Message : HttpUtility.HtmlEncode(ex.Message)) + @"</div>");
                }
                if (ex.StackTrace != null & allowStackTrace)
                {
                    output.Append("</p><h2>Details</h2><p><strong>Stack trace: </strong>");
                    output.Append(HttpUtility.HtmlEncode(ex.StackTrace));
                    output.Append("<br /><strong>Target: </strong>");
                    output.Append(HttpUtility.HtmlEncode(ex.TargetSite));
                }
                output.Append("</p>");
            }
            // Automatic helplink with error number

            output.Append(HttpUtility.HtmlEncode(ex.HelpLink));
            {
                output.Append("</br class=\"clear\"><p>Webversion: " + context.Application["webversion"] + "</p><br/>");
                output.Append("<a href=\"" + General.PathPrefix() + "default.aspx\">Return to Homepage </a>");
                if (addHtmlStructure){
                    output.Append("</div></body></html>");
                }

                // Tells IIS to keep this body instead of putting its own custom error page in its
                // place for the status code set above.
                context.Response.TrySkipIisCustomErrors = true;
                context.Response.Write(output.ToString());
                output.Clear();
            }

            // A session that exists but has no WebUser, for example after Session_Start sent the
            // user to login, gets its per-session state built here.
            if ((context.Session != null) && (HttpContext.Current.Session["Webuser"] == null))
            {
                ContinueSessionStart();
            }

            context.Server.ClearError();
        }

        /// <summary>
        /// One HttpUnhandledException wrapper is unwrapped only when its ErrorCode matches. The
        /// result counts as a request-too-large failure only if it is an HttpException with the
        /// same code whose stack trace contains GetEntireRawContent. A null argument, or a matching
        /// code raised elsewhere, gives false.
        /// </summary>
        internal static bool IsMaxRequestExceededException(Exception e)
        {
            Exception current;
            var unhandled = e as HttpUnhandledException;
            if (unhandled != null && unhandled.ErrorCode == TimedOutExceptionCode)
            {
                current = unhandled.InnerException;
            }
            else
            {
                current = e;
            }

            var http = current as HttpException;
            if (http != null && http.ErrorCode == TimedOutExceptionCode && http.StackTrace.Contains("GetEntireRawContent"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Is executed when a user's session is ended. Clears used memory.
        /// </summary>
        /// <param name="sender">Who sent the request</param>
        /// <param name="e">The parameters that got this method called</param>
        /// <param name="session">The session which ended</param>
        /// <param name="application">The application that owns the session</param>
        /// <param name="manual">Set to true when this is a manual call to session end</param>
        public static void Session_End(object sender, EventArgs e, HttpSessionState session, HttpApplicationState application, bool manual = false)
        {
            // Lock nesting is lock_runningSessions, SessionCounts_lock, lock_refreshThreads, then
            // TerminateThreads_lock; ContinueSessionStart takes the last two in the same order.
            ErrorLogging.Info("Global.Session_End()");
            try
            {
                // Every step is skipped when a lock object or collection is missing, so the method
                // also runs when startup did not finish.
                if (!String.IsNullOrEmpty(session.SessionID))
                {
                    object thelock;
                    bool thelocktake;
                    if (application["lock_runningSessions"] != null)
                    {
                        thelock = application["lock_runningSessions"];
                        thelocktake = false;
                        try
                        {
                            Monitor.Enter(thelock, ref thelocktake);

                            if (application["runningSessions"] != null)
                            {
                                var users = (Dictionary<string, WebUser>)application["runningSessions"];
                                if (users.ContainsKey(session.SessionID))
                                {
                                    users.Remove(session.SessionID);
                                }
                                application["runningSessions"] = users;

                                // Application_Start creates neither SessionCounts_lock nor
                                // SessionCount. When either is missing from the cache, only the
                                // runningSessions entry is removed.
                                if (CacheController.GetFromCache(CacheItem.SessionCounts_lock) != null)
                                {
                                    lock (CacheController.GetFromCache(CacheItem.SessionCounts_lock))
                                    {
                                        if (CacheController.GetFromCache(CacheItem.SessionCount) != null)
                                        {
                                            var counts = (Dictionary<string, int>)CacheController.GetFromCache(CacheItem.SessionCount);

                                            if (counts.ContainsKey(session.SessionID))
                                            {
                                                // Per-session cleanup happens only when the count is
                                                // at 1 or below; the count is lowered in every case.
                                                // Example: a count of 2 drops to 1 and nothing is
                                                // cleared; the next end at 1 clears the thread,
                                                // WebUsers, AgentTeams and TeamMembers entries and
                                                // leaves 0.
                                                if (counts[session.SessionID] <= 1)
                                                {
                                                    if (application["lock_refreshThreads"] != null)
                                                    {
                                                        lock (application["lock_refreshThreads"])
                                                        {
                                                            if (CacheController.GetFromCache(CacheItem.RefreshThreads) != null)
                                                            {
                                                                var thrds = (Dictionary<string, Thread>)CacheController.GetFromCache(CacheItem.RefreshThreads);
                                                                try
                                                                {
                                                                    if (thrds.ContainsKey(session.SessionID))
                                                                    {
                                                                        lock (CacheController.GetFromCache(CacheItem.TerminateThreads_lock))
                                                                        {
                                                                            ((Dictionary<int, Thread>)CacheController.GetFromCache(CacheItem.TerminateThreads))[thrds[session.SessionID].ManagedThreadId] = thrds[session.SessionID];
                                                                        }
                                                                        thrds.Remove(session.SessionID);
                                                                    }

                                                                    if (((ConcurrentDictionary<string, WebUser>)CacheController.GetFromCache(CacheItem.WebUsers)).ContainsKey(session.SessionID))
                                                                    {
                                                                        ((ConcurrentDictionary<string, WebUser>)CacheController.GetFromCache(CacheItem.WebUsers)).TryRemove(session.SessionID, out _);
                                                                    }

                                                                    if (((Dictionary<string, DataTable>)CacheController.GetFromCache(CacheItem.AgentTeams)).ContainsKey(session.SessionID))
                                                                    {
                                                                        ((Dictionary<string, DataTable>)CacheController.GetFromCache(CacheItem.AgentTeams)).Remove(session.SessionID);
                                                                    }

                                                                    if (((Dictionary<string, DataTable>)CacheController.GetFromCache(CacheItem.TeamMembers)).ContainsKey(session.SessionID))
                                                                    {
                                                                        ((Dictionary<string, DataTable>)CacheController.GetFromCache(CacheItem.TeamMembers)).Remove(session.SessionID);
                                                                    }
                                                                }
                                                                catch (Exception) { }
                                                            }
                                                        }
                                                    }
                                                }
                                                counts[session.SessionID]--;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (thelocktake)
                            {
                                Monitor.Exit(thelock);
                            }
                        }
                    }

                    // A manual call keeps the session's LoginReturn entry; only a real session end
                    // removes it.
                    if (!manual && CacheController.GetFromCache(CacheItem.LoginReturn_lock) != null)
                    {
                        thelock = CacheController.GetFromCache(CacheItem.LoginReturn_lock);
                        thelocktake = false;
                        try
                        {
                            Monitor.Enter(thelock, ref thelocktake);

                            if (CacheController.GetFromCache(CacheItem.LoginReturn) != null && ((Dictionary<string, string>)CacheController.GetFromCache(CacheItem.LoginReturn)).ContainsKey(session.SessionID))
                            {
                                ((Dictionary<string, string>)CacheController.GetFromCache(CacheItem.LoginReturn)).Remove(session.SessionID);
                            }
                        }
                        finally
                        {
                            if (thelocktake)
                            {
                                Monitor.Exit(thelock);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogToFile(ex, "Session End");
            }
        }

        /// <summary>
        /// Puts the SQL logging flag, the connection string and the provider flags both in
        /// Application state and in the runtime cache. It points DataDirectory at a SQLDATA folder
        /// beside the site root, opens one shared connection for the compact engine, or stores the
        /// major version number for SQL Server.
        /// </summary>
        public static void SetDatabaseInfo()
        {
            HttpContext context = HttpContext.Current;

            try
            {
                if (System.Configuration.ConfigurationManager.AppSettings["SQLLogging"] == "1")
                {
                    context.Application["SQLLogging"] = true;
                    // Entries that do not expire and cannot be removed stay in HttpRuntime.Cache
                    // until the application domain unloads.
                    HttpRuntime.Cache.Insert(CacheItem.SQLLogging.GetDescription(), true, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.Zero, CacheItemPriority.NotRemovable, null);
                }
                else
                {
                    context.Application["SQLLogging"] = false;
                    HttpRuntime.Cache.Insert(CacheItem.SQLLogging.GetDescription(), false, null,
                                             System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.Zero,
                                             CacheItemPriority.NotRemovable, null);
                }
            }
            catch
            {
                context.Application["SQLLogging"] = false;
                HttpRuntime.Cache.Insert(CacheItem.SQLLogging.GetDescription(), false, null,
                                             System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.Zero,
                                             CacheItemPriority.NotRemovable, null);
            }

            context.Application["DBObjects"] = new Hashtable();
            // Unlike the blocks around it, this runs outside any try, so a missing connection
            // string entry throws out of the method.
            context.Application["connectionstring"] = System.Configuration.ConfigurationManager.ConnectionStrings["ralvorix"].ConnectionString;
            HttpRuntime.Cache.Insert(CacheItem.ConnectionString.GetDescription(), System.Configuration.ConfigurationManager.ConnectionStrings["ralvorix"].ConnectionString, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.Zero, CacheItemPriority.NotRemovable, null);
            var datadir = context.Server.MapPath("/") + "..\\SQLDATA";
            AppDomain.CurrentDomain.SetData("DataDirectory", datadir);

            try
            {
                // Any provider name other than System.Data.SqlClient, compared without regard to
                // case, is treated as the compact engine.
                if (System.Configuration.ConfigurationManager.ConnectionStrings["ralvorix"].ProviderName.ToLower() != "system.data.sqlclient")
                {
                    //SQL Compact connecties
                    context.Application["IsSqlServer"] = false;
                    HttpRuntime.Cache.Insert(CacheItem.IsSqlServer.GetDescription(), false, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.Zero, CacheItemPriority.NotRemovable, null);
                    HttpRuntime.Cache.Insert(CacheItem.ReportSqlCe.GetDescription(), true, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.Zero, CacheItemPriority.NotRemovable, null);

                    // The compact connection is opened once and kept in Application state for
                    // later use; a second call leaves the existing one alone.
                    if (context.Application["sqlCEConn"] == null)
                    {
                        context.Application["sqlCEConn"] = DB.NewDbConnection(HttpContext.Current.Application["connectionstring"].ToString());
                        ((IDbConnection)context.Application["sqlCEConn"]).Open();
                    }
                }
                else
                {
                    //SQL connecties van versie 5.0 en hoger
                    context.Application["IsSqlServer"] = true;
                    HttpRuntime.Cache.Insert(CacheItem.IsSqlServer.GetDescription(), true, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.Zero, CacheItemPriority.NotRemovable, null);
                    HttpRuntime.Cache.Insert(CacheItem.ReportSqlCe.GetDescription(), false, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.Zero, CacheItemPriority.NotRemovable, null);

                    var productVersion = DB.ExecuteScalar("SELECT SERVERPROPERTY('ProductVersion') AS [Version]") as string;
                    if (productVersion != null && String.IsNullOrWhiteSpace(productVersion) == false)
                    {
                        // Only the part before the first dot is kept: "15.0.2000.5" stores 15 as
                        // SQLVersion, and a non-numeric first part stores nothing.
                        var versionNumberSplit = productVersion.Split('.');
                        if (versionNumberSplit.Length > 0)
                        {
                            int buildVersion;
                            if (Int32.TryParse(versionNumberSplit[0], out buildVersion))
                            {
                                CacheController.SetCacheItem(CacheItem.SQLVersion, buildVersion);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.LogToFile(ex, "");
            }
        }

        /// <summary>
        /// Returns the setting when it exists and either no required value is given or it equals
        /// that value exactly; otherwise returns defaultValue. Example: ("TextToXX", "0", "1") with
        /// the setting "1" gives "1", with "true" or no setting gives "0".
        /// </summary>
        private static string GetAppSetting(string setting, string defaultValue = "", string required = null)
        {
            string value = System.Configuration.ConfigurationManager.AppSettings[setting];

            if (value != null)
            {
                if (required == null || value == required)
                {
                    return value;
                }
                return defaultValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Authenticated users with a tblADusers record get a full row built from that record;
        /// everyone else, including authenticated users without a record, gets a row with only
        /// name, user name, domain and language. The new userid comes back through ExecuteInsert.
        /// </summary>
        private static int AddNewUserToDatabase(WebUser user)
        {
            int usid = 0;
            if (user.IsAuthenticated)
            {
                using (var userinfo = DB.ExecuteDataset(@"SELECT *, Street + ' ' + City + ' ' + Zip + ' ' + Country AS Address FROM tblADusers 
                                                            WHERE username=@username AND userdomain=@userdomain",
                                                                DB.NewDBParameter("@username", user.UserName), DB.NewDBParameter("@userdomain", user.UserDomain)))
                {
                    if (userinfo.Rows.Count != 0)
                    {
                        string email = userinfo.Rows[0]["email"].ToString();
                        // An email address already used by another helpdesk user is stored as
                        // empty, so two users never share one address through this path.
                        if ((int)DB.ExecuteScalar("SELECT count(1) FROM htblusers WHERE email = @email", DB.NewDBParameter("@email", email)) > 0)
                        {
                            email = string.Empty;
                        }

                        DB.ExecuteInsert(@"INSERT INTO htblusers(email,img,name,upn,username,userdomain, description, address, telephone, mobile, 
                                            fax, company, language) VALUES(@email,@img,@name,@upn,@username,@userdomain,@p7,@p8,@p9,@p10,@p11,@p12,@p13)", out usid,
                            DB.NewDBParameter("@email", email),
                            DB.NewDBParameter("@img", ""),
                            DB.NewDBParameter("@name", userinfo.Rows[0]["Displayname"]),
                            DB.NewDBParameter("@upn", userinfo.Rows[0]["UPN"]),
                            DB.NewDBParameter("@username", userinfo.Rows[0]["Username"]),
                            DB.NewDBParameter("@userdomain", userinfo.Rows[0]["Userdomain"]),
                            DB.NewDBParameter("@p7", userinfo.Rows[0]["Description"]),
                            DB.NewDBParameter("@p8", userinfo.Rows[0]["Address"]),
                            DB.NewDBParameter("@p9", userinfo.Rows[0]["Telephone"]),
                            DB.NewDBParameter("@p10", userinfo.Rows[0]["Mobile"]),
                            DB.NewDBParameter("@p11", userinfo.Rows[0]["Fax"]),
                            DB.NewDBParameter("@p12", userinfo.Rows[0]["Company"]),
                            DB.NewDBParameter("@p13", (int)user.Lang));
                        return usid;
                    }
                }
            }

            DB.ExecuteInsert(@"INSERT INTO htblusers(name,username,userdomain,language) 
                                            VALUES(@name,@username,@userdomain,@language)", out usid, 
                DB.NewDBParameter("@name", user.Displayname), DB.NewDBParameter("@username", user.UserName), DB.NewDBParameter("@userdomain", user.UserDomain), DB.NewDBParameter("@language", (int)user.Lang));

            return usid;
        }

        /// <summary>
        /// Works on the current user's ID, which the caller must set first. It sets Roleid 1 if
        /// that role exists, inserts an active agent, and links the agent to every cached team with
        /// webroleid 2, also adding it to each team's in-memory Members and Teamleads. It then
        /// copies tabs and the date format from the '..\Unauthenticated' web user and reloads the
        /// user data.
        /// </summary>
        private static void MakeUserAdmin()
        {
            if ((int)DB.ExecuteScalar("SELECT count(1) FROM tsysRoles WHERE Roleid = 1") == 1)
            {
                DB.ExecuteNonQuery("UPDATE htblusers SET Roleid = 1 WHERE userid = @userid", DB.NewDBParameter("@userid", User.Current().UserID));
            }

            int agentid = 0;
            // The new agent ID is put on the current user before UpdateAgent, so the rest of the
            // method and later session setup see the user as an agent.
            DB.ExecuteInsert("INSERT htblagents (userid, active) VALUES (@userid, 1)", out agentid, DB.NewDBParameter("@userid", User.Current().UserID));
            User.Current().AgentID = agentid;

            var agent = AgentController.UpdateAgent(agentid);
            foreach (Team team in TeamController.GetCachedTeams().Values)
            {
                DB.ExecuteNonQuery("INSERT htblagentteam (agentid, teamid, webroleid) VALUES (@agentid, @teamid, 2)", DB.NewDBParameter("@agentid", agentid), DB.NewDBParameter("@teamid", team.TeamID));

                // The ContainsKey checks keep a repeated call from adding the same agent twice to
                // a cached team.
                if (!team.Members.ContainsKey(agentid))
                {
                    team.Members.Add(agentid, agent);
                }

                if (!team.Teamleads.ContainsKey(agentid))
                {
                    team.Teamleads.Add(agentid, agent);
                }
            }

            // We can promote when the unauthenticated web user is not the only one
            // => copy unauthenticated settings to admin
            if (User.Current().PageID != 1)
            {
                using (DataTable unauth = DB.ExecuteDataset(@"SELECT tsysWebTabs.* FROM tsysWebTabs INNER JOIN tsysWebUsers ON
                                                                tsysWebUsers.PageID = tsysWebTabs.PageID WHERE tsysWebUsers.Username = '..\Unauthenticated'"))
                {
                    if (unauth.Rows.Count > 0)
                    {
                        // The user's own tabs are deleted first, then each Unauthenticated tab is
                        // copied under the user's PageID, with its controls copied under the new
                        // tab ID.
                        DB.ExecuteNonQuery("DELETE FROM tsysWebTabs WHERE PageID = @pageid", DB.NewDBParameter("@pageid", User.Current().PageID));
                        foreach (DataRow webtab in unauth.Rows)
                        {
                            int newTabID = 0;
                            DB.ExecuteInsert(@"INSERT tsysWebTabs (TabName, PageID, TemplateID, Sortorder, GlobalTabs, Helpdesk) 
                                                VALUES (@p1,@p2,@p3,@p4,@p5,@p6)", out newTabID, 
                                                DB.NewDBParameter("@p1", webtab["TabName"]), 
                                                DB.NewDBParameter("@p2", User.Current().PageID), 
                                                DB.NewDBParameter("@p3", webtab["TemplateID"]), 
                                                DB.NewDBParameter("@p4", webtab["Sortorder"]), 
                                                DB.NewDBParameter("@p5", Utils.FixDbNull<bool>(webtab["GlobalTabs"]) ? 1 : 0), 
                                                DB.NewDBParameter("@p6", Utils.FixDbNull<bool>(webtab["Helpdesk"]) ? 1 : 0));

                            using (DataTable tabcontrols = DB.ExecuteDataset("SELECT * FROM tsysWebTabControls WHERE TabID = @tabid", DB.NewDBParameter("@tabid", webtab["TabID"])))
                            {
                                foreach (DataRow tabcontrol in tabcontrols.Rows)
                                {
                                    DB.ExecuteNonQuery("INSERT tsysWebTabControls (TabID, ControlID, RowID, ColumnID, State) VALUES (@TabID,@ControlID,@RowID,@ColumnID,@State)",
                                            DB.NewDBParameter("@TabID", newTabID), DB.NewDBParameter("@ControlID", tabcontrol["ControlID"]), DB.NewDBParameter("@RowID", tabcontrol["RowID"]),
                                            DB.NewDBParameter("@ColumnID", tabcontrol["ColumnID"]), DB.NewDBParameter("@State", tabcontrol["State"]));
                                }
                            }
                        }
                    }
                }
            }

            // The date format is copied even when PageID is 1 and no tabs were copied; SetUserData
            // then runs in both cases.
            using (DataTable unauthtab = DB.ExecuteDataset("SELECT * FROM tsysWebUsers WHERE Username = '..\\Unauthenticated'"))
            {
                if (unauthtab.Rows.Count > 0)
                {
                    DB.ExecuteNonQuery("UPDATE tsysWebUsers SET DateFormat = @dateformat WHERE PageID = @pageid", DB.NewDBParameter("@dateformat", unauthtab.Rows[0]["DateFormat"]), DB.NewDBParameter("@pageid", User.Current().PageID));
                }
                User.Current().SetUserData();
            }
        }
    }
}
