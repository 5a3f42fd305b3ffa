using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Web;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using GARTATRO.Models;

namespace GARTATRO
{
    /// <summary>The signed-in web user of the current request's session.</summary>
    public static class User
    {
        /// <summary>The session's WebUser, as Global.ContinueSessionStart stores it; none means the session has ended.</summary>
        public static WebUser Current()
        {
            var users = (ConcurrentDictionary<string, WebUser>)CacheController.GetFromCache(CacheItem.WebUsers);
            var session = HttpContext.Current?.Session;
            WebUser user;
            if (users == null || session == null || !users.TryGetValue(session.SessionID, out user))
                throw new LoggedOutException();
            return user;
        }

        /// <summary>
        /// The session's WebUser; a signed-in request whose session has none yet gets it first, as
        /// Session_Start gives it (Global.ContinueSessionStart).
        /// </summary>
        public static WebUser Create()
        {
            var users = (ConcurrentDictionary<string, WebUser>)CacheController.GetFromCache(CacheItem.WebUsers);
            var context = HttpContext.Current;
            if ((users == null || context?.Session == null || !users.ContainsKey(context.Session.SessionID)) && context?.User?.Identity?.IsAuthenticated == true)
            {
                WS.Global.ContinueSessionStart();
            }
            return Current();
        }
    }
}
