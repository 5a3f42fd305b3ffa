/*
 * Loads automatic closing rules with their ticket types and states from the database and serves
 * them from a cache. GetAutomaticClosingRules runs three queries and builds an id-keyed
 * dictionary, with each rule assembled by CreateAutomaticClosingRule. UpdateAutomaticClosingRule
 * and DeleteAutomaticClosingRule change one entry in the dictionary obtained from the cache.
 * Readers either get that dictionary directly or get cloned rules taken while holding a cache-held
 * lock object, optionally filtered by ticket type or state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
  public class AutomaticClosingRuleController
  {
    internal static DataTable LoadAllAutomaticClosingRules()
    {
      return DB.ExecuteDataset(@"SELECT * from htblautomaticclose 
                                    ORDER BY htblautomaticclose.name ASC");
    }

    internal static DataTable LoadAutomaticClosingRule(int autocloseId)
    {
      return DB.ExecuteDataset(@"SELECT * FROM htblautomaticclose 
                                    WHERE autocloseid = @autocloseId",
        DB.NewDBParameter("@autocloseId", autocloseId));
    }

    /// <summary>
    /// With no id, all links are returned ordered by rule id; with an id, only that rule's links,
    /// e.g. 5 gives WHERE autocloseid = 5. The parameter is supplied in both cases, as -1 when the
    /// SQL does not use it.
    /// </summary>
    internal static DataTable LoadAutomaticClosingRulesTicketTypes(int? autocloseId = null)
    {
      return DB.ExecuteDataset(@"SELECT autocloseid, tickettypeid
                                    FROM htblautomaticclosetickettypes " +
                               (autocloseId == null ? "ORDER BY autocloseid ASC" : "WHERE autocloseid = @autocloseId"),
        DB.NewDBParameter("@autocloseId", autocloseId ?? -1));
    }

    /// <summary>
    /// Same shape as the ticket type query, over the state links.
    /// </summary>
    internal static DataTable LoadAutomaticClosingRulesTicketStates(int? autocloseId = null)
    {
      return DB.ExecuteDataset(@"SELECT autocloseid, ticketstateid
                                    FROM htblautomaticcloseticketstates " +
                               (autocloseId == null ? "ORDER BY autocloseid ASC" : "WHERE autocloseid = @autocloseId"),
        DB.NewDBParameter("@autocloseId", autocloseId ?? -1));
    }

    /// <summary>
    /// Exactly three queries run whatever the rule count, and each rule filters the shared type and
    /// state tables itself. A duplicate autocloseid makes Dictionary.Add throw.
    /// </summary>
    internal static Dictionary<int, AutomaticClosingRule> GetAutomaticClosingRules()
    {
      DataTable dtAutomaticCloseRules = LoadAllAutomaticClosingRules();
      DataTable dtTicketTypes = LoadAutomaticClosingRulesTicketTypes();
      DataTable dtTicketStates = LoadAutomaticClosingRulesTicketStates();

      Dictionary<int, AutomaticClosingRule> rules = new Dictionary<int, AutomaticClosingRule>();
      
      foreach (DataRow dr in dtAutomaticCloseRules.Rows)
      {
        AutomaticClosingRule rule = CreateAutomaticClosingRule(dr, dtTicketTypes, dtTicketStates);
        rules.Add(rule.AutoCloseID, rule);
      }

      return rules;
    }

    /// <summary>
    /// Nullable columns are converted by Utils.FixDbNull before construction. Types and states are
    /// matched on autocloseid compared as text and resolved through the ticket type and state
    /// caches.
    /// </summary>
    internal static AutomaticClosingRule CreateAutomaticClosingRule(DataRow dr, DataTable types, DataTable states)
    {
      var rule = new AutomaticClosingRule(
        (int) dr["autocloseid"],
        dr["name"].ToString(),
        Utils.FixDbNull<int>(dr["time1"]),
        Utils.FixDbNull<int>(dr["time2"]),
        Utils.FixDbNull<int>(dr["time3"]),
        Utils.FixDbNull<bool>(dr["day1"]),
        Utils.FixDbNull<bool>(dr["day2"]),
        Utils.FixDbNull<bool>(dr["day3"]),
        Utils.FixDbNull<bool>(dr["mail1"]),
        Utils.FixDbNull<bool>(dr["mail2"]),
        Utils.FixDbNull<DateTime>(dr["lastedited"])
      );

      //get the tickettypes
      IEnumerable<TicketType> ruleTicketTypes = from x in types.AsEnumerable()
        where x["autocloseid"].ToString() == rule.AutoCloseID.ToString()
        select
        TicketTypeController.GetCachedTicketType((int) x["tickettypeid"]);

      // The list is assigned only when at least one link exists; otherwise the property keeps
      // whatever the constructor set.
      if (ruleTicketTypes.Any())
      {
        rule.TicketTypes = ruleTicketTypes.ToList();
      }

      //get the states
      IEnumerable<State> ruleTicketStates = from x in states.AsEnumerable()
        where x["autocloseid"].ToString() == rule.AutoCloseID.ToString()
        select
        StateController.GetCachedState((int) x["ticketstateid"]);

      if (ruleTicketStates.Any())
      {
        rule.TicketStates = ruleTicketStates.ToList();
      }
      
      return rule;
    }

    /// <summary>
    /// Never returns null: an empty cache yields a new empty dictionary, which is not put into the
    /// cache.
    /// </summary>
    public static Dictionary<int, AutomaticClosingRule> GetCachedAutomaticClosingRules()
    {
      return
        (Dictionary<int, AutomaticClosingRule>) CacheController.GetFromCache(CacheItem.AutomaticClosingRule) ??
        new Dictionary<int, AutomaticClosingRule>();
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public static AutomaticClosingRule GetCachedAutomaticClosingRule(int autocloseId)
    {
      Dictionary<int, AutomaticClosingRule> rules = GetCachedAutomaticClosingRules();
      if (rules.ContainsKey(autocloseId))
      {
        return rules[autocloseId];
      }

      return null;
    }

    /// <summary>
    /// Returns clones rather than the cached rule objects, built while holding the object cached
    /// under AutomaticClosingRules_lock; an empty cache gives an empty dictionary.
    /// </summary>
    public static Dictionary<int, AutomaticClosingRule> GetClonedCachedAutomaticClosingRules()
    {
      var automaticClosingRules = (Dictionary<int, AutomaticClosingRule>) (CacheController.GetFromCache(CacheItem.AutomaticClosingRule));
      var clonedAutomaticClosingRules = new Dictionary<int, AutomaticClosingRule>();

      if (automaticClosingRules != null)
      {
        lock (CacheController.GetFromCache(CacheItem.AutomaticClosingRules_lock))
        {
          foreach (AutomaticClosingRule rule in automaticClosingRules.Values)
          {
            clonedAutomaticClosingRules.Add(rule.AutoCloseID, rule.Clone());
          }
        }
      }

      return clonedAutomaticClosingRules;
    }

    /// <summary>
    /// Removes the id from the dictionary obtained from the cache and returns that dictionary; an
    /// unknown id is ignored.
    /// </summary>
    public static Dictionary<int, AutomaticClosingRule> DeleteAutomaticClosingRule(int autocloseId)
    {
      Dictionary<int, AutomaticClosingRule> rules = GetCachedAutomaticClosingRules();

      if (rules.ContainsKey(autocloseId))
      {
        rules.Remove(autocloseId);
      }

      return rules;
    }

    /// <summary>
    /// Reloads one rule with its own type and state links and sets it in the cached dictionary,
    /// adding it if new. If the rule row no longer exists, null is returned and the dictionary is
    /// left unchanged.
    /// </summary>
    public static AutomaticClosingRule UpdateAutomaticClosingRule(int autocloseId)
    {
      AutomaticClosingRule rule = null;

      Dictionary<int, AutomaticClosingRule> rules = GetCachedAutomaticClosingRules();

      //first get the AutomaticClosingRule
      DataTable dtAutomaticClosingRule = LoadAutomaticClosingRule(autocloseId);
      if (dtAutomaticClosingRule.Rows.Count > 0)
      {
        //then get the NotificationTickettypes
        DataTable dtAutomaticClosingRuleTicketTypes = LoadAutomaticClosingRulesTicketTypes(autocloseId);

        //then get the ticketstates
        DataTable dtAutomaticClosingRuleTicketStates = LoadAutomaticClosingRulesTicketStates(autocloseId);

        rule = CreateAutomaticClosingRule(dtAutomaticClosingRule.Rows[0], dtAutomaticClosingRuleTicketTypes, dtAutomaticClosingRuleTicketStates);

        //Replace the old and add the new
        rules[autocloseId] = rule;
      }

      return rule;
    }

    /// <summary>
    /// Clones only rules whose ticket type list contains the id, under the same lock as the full
    /// clone; e.g. rules linked to types {1,3} and {2} with tickettypeId 3 return only the first.
    /// </summary>
    public static Dictionary<int, AutomaticClosingRule> GetClonedAutomaticClosingRulesByTicketType(int tickettypeId)
    {
      Dictionary<int, AutomaticClosingRule> automaticClosingRules = GetCachedAutomaticClosingRules();

      var clonedAutomaticClosingRules = new Dictionary<int, AutomaticClosingRule>();

      if (automaticClosingRules != null)
      {
        lock (CacheController.GetFromCache(CacheItem.AutomaticClosingRules_lock))
        {
          foreach (AutomaticClosingRule rule in automaticClosingRules.Values)
          {
            if (rule.TicketTypes.Any(x => x.TicketTypeID == tickettypeId))
            {
              clonedAutomaticClosingRules.Add(rule.AutoCloseID, rule.Clone());
            }
          }
        }
      }

      return clonedAutomaticClosingRules;
    }

    /// <summary>
    /// Same as the ticket type filter, matching StateID in each rule's state list.
    /// </summary>
    public static Dictionary<int, AutomaticClosingRule> GetClonedAutomaticClosingRulesByState(int stateId)
    {
      Dictionary<int, AutomaticClosingRule> automaticClosingRules = GetCachedAutomaticClosingRules();

      var clonedAutomaticClosingRules = new Dictionary<int, AutomaticClosingRule>();

      if (automaticClosingRules != null)
      {
        lock (CacheController.GetFromCache(CacheItem.AutomaticClosingRules_lock))
        {
          foreach (AutomaticClosingRule rule in automaticClosingRules.Values)
          {
            if (rule.TicketStates.Any(x => x.StateID == stateId))
            {
              clonedAutomaticClosingRules.Add(rule.AutoCloseID, rule.Clone());
            }
          }
        }
      }

      return clonedAutomaticClosingRules;
    }
  }
}
