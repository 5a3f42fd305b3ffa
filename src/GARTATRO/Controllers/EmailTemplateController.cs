/*
 * Keeps e-mail templates in a cache entry as a map from template id to template. Each template
 * carries the ticket types, ticket states and priorities linked to it. The first
 * GetCachedEmailTemplates call reads the template table and the three link tables, then stores the
 * resulting map; later calls return that same map object. UpdateEmailTemplate and
 * DeleteEmailTemplate change the shared map in place while holding the object from TemplatesLock.
 * The GetCloned methods copy matching templates under the same lock, so callers get their own
 * objects.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached e-mail templates (CacheItem.EmailTemplate), keyed by template id.</summary>
    public class EmailTemplateController
    {
        /// <summary>
        /// Reads template rows: all of them ordered by name when templateId is null, else only the
        /// row with that id. The parameter is always supplied, as -1 when there is no id, though
        /// only the filtered query refers to it.
        /// </summary>
        internal static DataTable LoadEmailTemplates(int? templateId = null)
        {
            return DB.ExecuteDataset(@"SELECT templateid, name, replytype, outgoing, addnotehistory, enabled FROM htblemailtemplates " +
                                     (templateId == null ? "ORDER BY name ASC" : "WHERE templateid = @templateId"),
                DB.NewDBParameter("@templateId", templateId ?? -1));
        }

        /// <summary>The template's ticket types with their names; with no id, every template's.</summary>
        internal static DataTable LoadEmailTemplatesTicketTypes(int? templateId = null)
        {
            // Joins each template's link rows to the ticket type table to get the type names,
            // sorted by type name. A null templateId drops the WHERE clause, so every template's
            // links come back in one table.
            return DB.ExecuteDataset(@"SELECT htblemailtemplatestickettypes.templateid, htbltickettypes.tickettypeid, htbltickettypes.typename
                                    FROM htblemailtemplatestickettypes INNER JOIN htbltickettypes ON htbltickettypes.tickettypeid = htblemailtemplatestickettypes.tickettypeid " +
                                     (templateId == null ? "" : "WHERE htblemailtemplatestickettypes.templateid = @templateId ") + "ORDER BY htbltickettypes.typename",
                DB.NewDBParameter("@templateId", templateId ?? -1));
        }

        /// <summary>
        /// Same shape as the ticket-type query, for ticket states sorted by state name.
        /// </summary>
        internal static DataTable LoadEmailTemplatesTicketStates(int? templateId = null)
        {
            return DB.ExecuteDataset(@"SELECT htblemailtemplatesticketstates.templateid, htblticketstates.ticketstateid, htblticketstates.statename
                                    FROM htblemailtemplatesticketstates INNER JOIN htblticketstates ON htblticketstates.ticketstateid = htblemailtemplatesticketstates.ticketstateid " +
                                     (templateId == null ? "" : "WHERE htblemailtemplatesticketstates.templateid = @templateId ") + "ORDER BY htblticketstates.statename",
                DB.NewDBParameter("@templateId", templateId ?? -1));
        }

        /// <summary>
        /// Same shape again for priorities, but sorted by the priorities table's sortorder column
        /// rather than by name, so each template's list keeps that order.
        /// </summary>
        internal static DataTable LoadEmailTemplatesPriorities(int? templateId = null)
        {
            return DB.ExecuteDataset(@"SELECT htblemailtemplatespriorities.templateid, htblpriorities.priority, htblpriorities.name
                                    FROM htblemailtemplatespriorities INNER JOIN htblpriorities ON htblpriorities.priority = htblemailtemplatespriorities.priority " +
                                     (templateId == null ? "" : "WHERE htblemailtemplatespriorities.templateid = @templateId ") + "ORDER BY htblpriorities.sortorder",
                DB.NewDBParameter("@templateId", templateId ?? -1));
        }

        /// <summary>Every template, read from the database (not the cache).</summary>
        internal static Dictionary<int, EmailTemplate> GetEmailTemplates()
        {
            // The three link tables are read once for all templates and then filtered per template
            // in CreateEmailTemplate, rather than queried once per template.
            DataTable types = LoadEmailTemplatesTicketTypes();
            DataTable states = LoadEmailTemplatesTicketStates();
            DataTable priorities = LoadEmailTemplatesPriorities();

            var templates = new Dictionary<int, EmailTemplate>();
            foreach (DataRow dr in LoadEmailTemplates().Rows)
            {
                EmailTemplate template = CreateEmailTemplate(dr, types, states, priorities);
                // Dictionary.Add throws if two rows share a templateid.
                templates.Add(template.TemplateID, template);
            }

            return templates;
        }

        internal static EmailTemplate CreateEmailTemplate(DataRow dr, DataTable types, DataTable states, DataTable priorities)
        {
            var template = new EmailTemplate(
                Utils.FixDbNull<int>(dr["templateid"]),
                dr["name"].ToString(),
                (ReplyType)Utils.FixDbNull<int>(dr["replytype"]),
                Utils.FixDbNull<bool>(dr["outgoing"]),
                Utils.FixDbNull<bool>(dr["addnotehistory"]),
                Utils.FixDbNull<bool>(dr["enabled"]));

            // Matches link rows to the template by comparing the string forms of the ids, so
            // template 7 picks up rows whose templateid reads "7". Rows of other templates are
            // skipped, which lets both the all-templates tables and the single-template tables
            // from UpdateEmailTemplate be passed in. Row order from the query, such as priority
            // sortorder, is kept in each list.
            template.TicketTypes = (from x in types.AsEnumerable()
                                    where x["templateid"].ToString() == template.TemplateID.ToString()
                                    select new TicketType { TicketTypeID = Utils.FixDbNull<int>(x["tickettypeid"]), Name = x["typename"].ToString() }).ToList();

            template.TicketStates = (from x in states.AsEnumerable()
                                     where x["templateid"].ToString() == template.TemplateID.ToString()
                                     select new State { StateID = Utils.FixDbNull<int>(x["ticketstateid"]), Name = x["statename"].ToString() }).ToList();

            template.Priorities = (from x in priorities.AsEnumerable()
                                   where x["templateid"].ToString() == template.TemplateID.ToString()
                                   select new Priority { PriorityID = Utils.FixDbNull<int>(x["priority"]), Name = x["name"].ToString() }).ToList();

            return template;
        }

        /// <summary>
        /// The cached map, stored on first use so that UpdateEmailTemplate and
        /// DeleteEmailTemplate change the map that later reads get.
        /// </summary>
        public static Dictionary<int, EmailTemplate> GetCachedEmailTemplates()
        {
            // A null entry means nothing is cached yet. The map built then is stored and returned,
            // so callers and the cache share one object.
            var templates = (Dictionary<int, EmailTemplate>)CacheController.GetFromCache(CacheItem.EmailTemplate);
            if (templates == null)
            {
                templates = GetEmailTemplates();
                CacheController.SetCacheItem(CacheItem.EmailTemplate, templates);
            }

            return templates;
        }

        /// <summary>
        /// Reloads one template from the database into the cached map. Returns null and drops it
        /// from the map when the template no longer exists.
        /// </summary>
        public static EmailTemplate UpdateEmailTemplate(int templateId)
        {
            Dictionary<int, EmailTemplate> templates = GetCachedEmailTemplates();
            // The template row is read before the lock is taken; its linked rows below are read
            // inside it.
            DataTable dtTemplate = LoadEmailTemplates(templateId);

            lock (TemplatesLock())
            {
                // No row means the template is gone from the database, so it also leaves the
                // shared map.
                if (dtTemplate.Rows.Count == 0)
                {
                    templates.Remove(templateId);
                    return null;
                }

                EmailTemplate template = CreateEmailTemplate(dtTemplate.Rows[0], LoadEmailTemplatesTicketTypes(templateId),
                    LoadEmailTemplatesTicketStates(templateId), LoadEmailTemplatesPriorities(templateId));
                // The indexer adds a template that was not cached yet and replaces one that was.
                templates[templateId] = template;
                return template;
            }
        }

        /// <summary>
        /// Removes the template from the cached map only, touching no table, and returns that same
        /// shared map rather than a copy.
        /// </summary>
        public static Dictionary<int, EmailTemplate> DeleteEmailTemplate(int templateId)
        {
            Dictionary<int, EmailTemplate> templates = GetCachedEmailTemplates();
            lock (TemplatesLock())
            {
                templates.Remove(templateId);
            }

            return templates;
        }

        public static Dictionary<int, EmailTemplate> GetClonedEmailTemplatesByTicketType(int ticketTypeId)
        {
            // Returns templates whose TicketTypes list contains this type id; the ByState and
            // ByPriority variants below test their own lists the same way.
            return GetClonedEmailTemplates(t => t.TicketTypes.Any(x => x.TicketTypeID == ticketTypeId));
        }

        public static Dictionary<int, EmailTemplate> GetClonedEmailTemplatesByState(int stateId)
        {
            return GetClonedEmailTemplates(t => t.TicketStates.Any(x => x.StateID == stateId));
        }

        public static Dictionary<int, EmailTemplate> GetClonedEmailTemplatesByPriority(int priorityId)
        {
            return GetClonedEmailTemplates(t => t.Priorities.Any(x => x.PriorityID == priorityId));
        }

        private static Dictionary<int, EmailTemplate> GetClonedEmailTemplates(System.Func<EmailTemplate, bool> match)
        {
            var cloned = new Dictionary<int, EmailTemplate>();
            Dictionary<int, EmailTemplate> templates = GetCachedEmailTemplates();
            lock (TemplatesLock())
            {
                // Only templates passing match are cloned. The cloning runs under the lock, so
                // Update or Delete calls using the same lock object cannot change the map during
                // the enumeration.
                foreach (EmailTemplate template in templates.Values.Where(match))
                {
                    cloned.Add(template.TemplateID, template.Clone());
                }
            }

            return cloned;
        }

        /// <summary>The cache's lock entry, which the site's start sets; a fresh one when it has not run.</summary>
        private static object TemplatesLock()
        {
            // Callers exclude one another only while the cache holds this entry, since each
            // fallback is a new object that no other caller shares.
            return CacheController.GetFromCache(CacheItem.EmailTemplates_lock) ?? new object();
        }
    }
}
