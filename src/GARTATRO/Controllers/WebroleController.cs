/*
 * Keeps one dictionary of web roles, keyed by role id, in the application cache, read from
 * tsysRoles and tsysRoleMembers. GetCachedWebRoles is the entry point: it returns the cached
 * dictionary, or loads and stores a new one on first use. UpdateWebRole and DeleteWebrole then
 * change the dictionary it returns, without calling SetCacheItem again.
 */
using System.Collections.Generic;
using System.Data;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.Controllers
{
    /// <summary>The cached user roles (CacheItem.WebRoles), keyed by roleid, with their members.</summary>
    public static class WebroleController
    {
        /// <summary>
        /// Its column names roleid and name are the ones ToWebRole reads, and UpdateWebRole appends
        /// a WHERE clause to it.
        /// </summary>
        private const string RoleSql = "SELECT roleid, name FROM tsysRoles";
        private const string MemberSql = "SELECT RoleID, Member FROM tsysRoleMembers";

        public static Dictionary<int, WebRole> GetCachedWebRoles()
        {
            var roles = (Dictionary<int, WebRole>)CacheController.GetFromCache(CacheItem.WebRoles);
            // A null result means nothing is cached yet, so every role is read and the new
            // dictionary is stored.
            if (roles == null)
            {
                roles = LoadWebRoles();
                CacheController.SetCacheItem(CacheItem.WebRoles, roles);
            }
            return roles;
        }

        /// <summary>
        /// Roles are read before members because a member row can only join a role already in the
        /// dictionary. Member rows whose RoleID names no role are skipped, and a repeated roleid
        /// keeps the last row read.
        /// </summary>
        internal static Dictionary<int, WebRole> LoadWebRoles()
        {
            var roles = new Dictionary<int, WebRole>();
            using (DataTable rows = DB.ExecuteDataset(RoleSql))
            {
                foreach (DataRow row in rows.Rows)
                {
                    WebRole role = ToWebRole(row);
                    roles[role.RoleID] = role;
                }
            }
            using (DataTable rows = DB.ExecuteDataset(MemberSql))
            {
                foreach (DataRow row in rows.Rows)
                {
                    WebRole role;
                    if (roles.TryGetValue(Utils.FixDbNull<int>(row["RoleID"]), out role))
                    {
                        role.Members.Add(Utils.FixDbNull<string>(row["Member"]));
                    }
                }
            }
            return roles;
        }

        /// <summary>Reads the role and its members again into the cache; a role whose row is gone leaves it.</summary>
        public static void UpdateWebRole(int roleid)
        {
            // Fetching the cached dictionary first makes sure it is loaded before this role is
            // replaced or removed in it.
            Dictionary<int, WebRole> roles = GetCachedWebRoles();
            using (DataTable rows = DB.ExecuteDataset(RoleSql + " WHERE roleid = @roleid", DB.NewDBParameter("@roleid", roleid)))
            {
                // No row means the role was deleted, so it and its members leave the cache.
                if (rows.Rows.Count == 0)
                {
                    roles.Remove(roleid);
                    return;
                }
                // A fresh WebRole is built and then replaces the cached entry, so members removed
                // in the database do not linger from the old object.
                WebRole role = ToWebRole(rows.Rows[0]);
                using (DataTable members = DB.ExecuteDataset(MemberSql + " WHERE RoleID = @roleid", DB.NewDBParameter("@roleid", roleid)))
                {
                    foreach (DataRow row in members.Rows)
                    {
                        role.Members.Add(Utils.FixDbNull<string>(row["Member"]));
                    }
                }
                roles[roleid] = role;
            }
        }

        public static void DeleteWebrole(int roleid)
        {
            // Changes only the cached dictionary and runs no SQL; an id that is not cached is
            // simply ignored.
            GetCachedWebRoles().Remove(roleid);
        }

        private static WebRole ToWebRole(DataRow row)
        {
            return new WebRole { RoleID = Utils.FixDbNull<int>(row["roleid"]), Name = Utils.FixDbNull<string>(row["name"]) };
        }
    }
}
