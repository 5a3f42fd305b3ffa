/*
 * Holds the application's shared lookup data in the ASP.NET runtime cache. FillCache walks a list
 * of CacheItem values and calls Fill for each one. Fill loads that item through its controller and
 * stores it with SetCacheItem. Readers take it back with GetFromCache and cast it themselves.
 * Entries neither expire nor get scavenged, so an item is refreshed only when FillCache or
 * SetCacheItem runs again, and the order of the list given to FillCache is the order of loading.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using GARTATRO.Enums;

namespace GARTATRO.Controllers
{
    /// <summary>
    /// The application-wide cache (HttpRuntime.Cache), keyed by each CacheItem's description.
    /// Entries are NotRemovable, as Global.SetDatabaseInfo stores its own.
    /// </summary>
    public static class CacheController
    {
        public static object GetFromCache(CacheItem item)
        {
            // Returns null for an item that was never stored or was removed by a null
            // SetCacheItem, and the caller casts the object to the type Fill stored.
            return HttpRuntime.Cache[item.GetDescription()];
        }

        /// <summary>
        /// A null value removes the entry. The old entry is removed before the new one goes in:
        /// Mono's cache throws when a NotRemovable entry is inserted over another.
        /// </summary>
        public static void SetCacheItem(CacheItem item, object value)
        {
            HttpRuntime.Cache.Remove(item.GetDescription());
            if (value == null)
                return;
            // TimeSpan.Zero is the cache's no-sliding-expiration value, so together with
            // NoAbsoluteExpiration the entry stays until it is removed or replaced.
            HttpRuntime.Cache.Insert(item.GetDescription(), value, null, Cache.NoAbsoluteExpiration, TimeSpan.Zero, CacheItemPriority.NotRemovable, null);
        }

        /// <summary>
        /// Loads the given items from the database into the cache. With lockRequest, each item is
        /// loaded under its own _lock entry when it has one. Items whose readers are not in the
        /// build yet are left to them.
        /// </summary>
        public static void FillCache(List<CacheItem> items, bool lockRequest = false)
        {
            foreach (CacheItem item in items)
            {
                CacheItem lockItem;
                // The lock is found by name: the item's enum name with "_lock" appended must
                // itself parse as a CacheItem, and an object must already be cached under that
                // item. When either is missing, or lockRequest is false, the item is filled
                // without a lock.
                object itemLock = lockRequest && Enum.TryParse(item + "_lock", out lockItem) ? GetFromCache(lockItem) : null;
                if (itemLock == null)
                {
                    Fill(item);
                    continue;
                }
                // Locking the cached object makes fills of the same item that share this lock
                // entry run one at a time, while other items are not blocked.
                lock (itemLock)
                {
                    Fill(item);
                }
            }
        }

        private static void Fill(CacheItem item)
        {
            // The switch has no default, so any CacheItem value without a case here is skipped and
            // its entry is left as it was.
            switch (item)
            {
                case CacheItem.License:
                    // The licence key comes from the first tsysconfig row, trimmed, and the
                    // License object then reads the rest of its data itself before it is cached.
                    var license = new License(Strings.Trim((string)DB.ExecuteScalar("SELECT TOP 1 Licensekey FROM tsysconfig")));
                    license.FillLicenseWithDbData();
                    SetCacheItem(CacheItem.License, license);
                    break;
                case CacheItem.Client:
                    SetCacheItem(CacheItem.Client, ClientController.LoadClients());
                    break;
                case CacheItem.Agent:
                    SetCacheItem(CacheItem.Agent, AgentController.LoadAgents());
                    break;
                // Teams hold the cached agents, so the agents are filled first.
                case CacheItem.Team:
                    SetCacheItem(CacheItem.Team, TeamController.LoadTeams());
                    break;
                case CacheItem.EventType:
                    SetCacheItem(CacheItem.EventType, EventTypeController.LoadEventTypes());
                    break;
                case CacheItem.Event:
                    SetCacheItem(CacheItem.Event, EventController.LoadEvents());
                    break;
                case CacheItem.WebRoles:
                    SetCacheItem(CacheItem.WebRoles, WebroleController.LoadWebRoles());
                    break;
                case CacheItem.KBCategory:
                    SetCacheItem(CacheItem.KBCategory, KBCategoryController.LoadKbCategories());
                    break;
                case CacheItem.TicketType:
                    SetCacheItem(CacheItem.TicketType, TicketTypeController.LoadTicketTypes());
                    break;
                case CacheItem.TicketState:
                    SetCacheItem(CacheItem.TicketState, StateController.LoadStates());
                    break;
                case CacheItem.Priority:
                    SetCacheItem(CacheItem.Priority, PriorityController.LoadPriorities());
                    break;
                case CacheItem.HDSource:
                    SetCacheItem(CacheItem.HDSource, HDSourceController.LoadSources());
                    break;
                case CacheItem.HDCustomField:
                    SetCacheItem(CacheItem.HDCustomField, HDCustomFieldController.LoadCustomFields());
                    break;
                case CacheItem.Template:
                    SetCacheItem(CacheItem.Template, TemplateController.LoadTemplates());
                    break;
                case CacheItem.TemplateCategory:
                    SetCacheItem(CacheItem.TemplateCategory, TemplateCategoryController.LoadTemplateCategories());
                    break;
                case CacheItem.EmailTemplate:
                    SetCacheItem(CacheItem.EmailTemplate, EmailTemplateController.GetEmailTemplates());
                    break;
                case CacheItem.HDShortcut:
                    SetCacheItem(CacheItem.HDShortcut, HDShortcutController.LoadShortcuts());
                    break;
                case CacheItem.AutomaticClosingRule:
                    SetCacheItem(CacheItem.AutomaticClosingRule, AutomaticClosingRuleController.GetAutomaticClosingRules());
                    break;
                case CacheItem.Languages:
                    SetCacheItem(CacheItem.Languages, TranslationController.LoadLanguages());
                    break;
                case CacheItem.News:
                    SetCacheItem(CacheItem.News, NewsController.LoadNews());
                    break;
                case CacheItem.HDReport:
                    SetCacheItem(CacheItem.HDReport, HDReportController.LoadHDReports());
                    break;
            }
        }
    }
}
