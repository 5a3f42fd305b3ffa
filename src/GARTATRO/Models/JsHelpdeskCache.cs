using System.Collections.Generic;

namespace GARTATRO.Models
{
    /// <summary>
    /// A session user's own cached help desk data (the master pages hand it to the page's script), refreshed about
    /// once a minute by Global's refresh thread.
    /// </summary>
    public class JsHelpdeskCache
    {
        /// <summary>The tickets the user is told about: changed tickets, and new tickets nobody is assigned to.</summary>
        private readonly HashSet<int> _notifications = new HashSet<int>();
        private readonly HashSet<int> _unassignedNotifications = new HashSet<int>();

        public JsHelpdeskCache(WebUser user)
        {
            User = user;
            Mailservers = new List<string[]>();
        }

        public WebUser User { get; }

        /// <summary>The ticket search index is being built (Application "BuildingIndex").</summary>
        public bool BuildingIndex { get; set; }

        /// <summary>The help desk mailboxes whose last check failed (Application "mailservererrors").</summary>
        public List<string[]> Mailservers { get; private set; }

        /// <summary>Reads the user's rows again, so rights and agent state changed by others take effect.</summary>
        public void RefreshCache(string sessionId, bool force)
        {
            User.SetUserData();
        }

        public void SetMailservers(List<string[]> mailservers)
        {
            Mailservers = mailservers;
        }

        public void RemoveNotificationByTicketid(int ticketId)
        {
            _notifications.Remove(ticketId);
        }

        public void RemoveUnassignedNotification(int ticketId)
        {
            _unassignedNotifications.Remove(ticketId);
        }
    }
}
