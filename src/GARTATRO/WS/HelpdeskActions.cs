using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using GARTATRO.Controllers;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>The half of HelpdeskActions that the site's start (Global) uses.</summary>
    public partial class HelpdeskActions
    {
        /// <summary>Both refresh threads read the database again once a minute, as Global's session refresh does.</summary>
        private const int RefreshInterval = 60000;

        /// <summary>A user holding a ticket open (Application "edittickets" and "addingnotes", per ticket and user).</summary>
        public class UserStamp
        {
        }

        /// <summary>
        /// Global's HdUpdateThread (setting HdUpdateThread = 1): reads the help desk settings that
        /// Application_Start put in Application (htbllook, htblsetup) again, so changes take effect
        /// without a restart. The state is the start's HttpContext.
        /// </summary>
        public static void RefreshData(object state)
        {
            var application = ((HttpContext)state).Application;
            while (true)
            {
                Thread.Sleep(RefreshInterval);
                try
                {
                    ReloadSettings(application);
                }
                catch (Exception ex)
                {
                    ErrorLogging.LogToFile(ex, "RefreshData");
                }
            }
        }

        /// <summary>
        /// Global's HdUpdateThread2: loads the application caches again from the database, so
        /// rows changed outside this site (or by another session) reach every session.
        /// </summary>
        public static void RefreshCacheData(object state)
        {
            while (true)
            {
                Thread.Sleep(RefreshInterval);
                try
                {
                    CacheController.FillCache(RefreshedCaches, lockRequest: true);
                }
                catch (Exception ex)
                {
                    ErrorLogging.LogToFile(ex, "RefreshCacheData");
                }
            }
        }

        private static readonly List<CacheItem> RefreshedCaches = new List<CacheItem> { CacheItem.Client, CacheItem.Agent, CacheItem.Team, CacheItem.KBCategory };

        private static void ReloadSettings(HttpApplicationState application)
        {
            application["hdlook"] = DB.ExecuteDataset("SELECT * FROM htbllook");
            application["hdsetup"] = DB.ExecuteDataset("SELECT * FROM htblsetup");
        }

        /// <summary>
        /// helpdesk/refreshcache.aspx: what both refresh threads read, read again at once, with the help desk
        /// shortcuts that the masters hand to the page.
        /// </summary>
        public static void RefreshCache()
        {
            ReloadSettings(HttpContext.Current.Application);
            CacheController.FillCache(new List<CacheItem>(RefreshedCaches) { CacheItem.HDShortcut }, lockRequest: true);
        }

        public static void SetLoginReturn(string url)
        {
            lock (CacheController.GetFromCache(CacheItem.LoginReturn_lock))
            {
                var context = System.Web.HttpContext.Current;
                if (((Dictionary<string, string>)CacheController.GetFromCache(CacheItem.LoginReturn)).ContainsKey(context.Session.SessionID))
                {
                    ((Dictionary<string, string>)CacheController.GetFromCache(CacheItem.LoginReturn))[context.Session.SessionID] = url;
                }
                else
                {
                    ((Dictionary<string, string>)CacheController.GetFromCache(CacheItem.LoginReturn)).Add(context.Session.SessionID, url);
                }
            }
        }
    }
}
