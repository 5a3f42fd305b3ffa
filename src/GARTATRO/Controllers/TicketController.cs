using GARTATRO.Enums;

namespace GARTATRO.Controllers
{
    /// <summary>The help desk's tickets (htblticket).</summary>
    public static class TicketController
    {
        /// <summary>
        /// The current user may change the ticket: one allowed to act on tickets, for a ticket that exists and that
        /// the user sees (every ticket with AccessAllTickets, else those of the user's agent teams).
        /// </summary>
        public static bool HasEditRights(int ticketId)
        {
            var user = User.Current();
            if (!user.IsInRole(Permission.PerformTicketActions))
            {
                return false;
            }
            if (user.IsInRole(Permission.AccessAllTickets))
            {
                return DB.ExecuteDataset("SELECT ticketid FROM htblticket WHERE ticketid = @p1", DB.NewDBParameter("@p1", ticketId)).Rows.Count > 0;
            }
            return DB.ExecuteDataset(@"SELECT htblticketteam.ticketid FROM htblticketteam
                                        INNER JOIN htblagentteam ON htblagentteam.teamid = htblticketteam.teamid
                                        WHERE htblticketteam.ticketid = @p1 AND htblagentteam.agentid = @p2",
                DB.NewDBParameter("@p1", ticketId), DB.NewDBParameter("@p2", user.AgentID)).Rows.Count > 0;
        }
    }
}
