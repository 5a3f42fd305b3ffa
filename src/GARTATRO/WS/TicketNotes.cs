using System;
using System.Data;
using System.Web;
using GARTATRO.Exceptions;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>A ticket with its notes, for helpdesk/TicketNotes.aspx and the ticket's print preview.</summary>
    public static class TicketNotes
    {
        /// <summary>
        /// Reads the ticket (Request "id") and its newest notes, at most maxnotesperpage of them (Request "notes" sets
        /// another number). subtype is the ticket type's note type. An agent sees every ticket with AccessAllTickets,
        /// else those of the agent's teams; any other user only the tickets sent by that user. A ticket that does
        /// not exist or that the user may not see is refused.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref DataTable notes, ref DataTable ticketdata, ref int subtype, ref int maxnotesperpage)
        {
            var context = HttpContext.Current;
            var user = User.Current();
            int ticketid;
            if (!int.TryParse(context.Request["id"], out ticketid))
            {
                throw new CustomException("No ticket was given.");
            }
            int pagesize;
            if (int.TryParse(context.Request["notes"], out pagesize) && pagesize > 0)
            {
                maxnotesperpage = pagesize;
            }

            ticketdata = DB.ExecuteDataset(@"SELECT htblticket.*, htblusers.name AS fromname, htbltickettypes.typename, htbltickettypes.notetype
                                             FROM htblticket
                                             LEFT JOIN htblusers ON htblusers.userid = htblticket.fromuserid
                                             LEFT JOIN htbltickettypes ON htbltickettypes.tickettypeid = htblticket.tickettypeid
                                             WHERE htblticket.ticketid = @p1", DB.NewDBParameter("@p1", ticketid));
            bool visible;
            if (ticketdata.Rows.Count == 0)
            {
                visible = false;
            }
            else if (user.IsAgent())
            {
                visible = user.IsInRole(Permission.AccessAllTickets) || DB.ExecuteDataset(@"SELECT htblticketteam.ticketid FROM htblticketteam
                        INNER JOIN htblagentteam ON htblagentteam.teamid = htblticketteam.teamid
                        WHERE htblticketteam.ticketid = @p1 AND htblagentteam.agentid = @p2",
                    DB.NewDBParameter("@p1", ticketid), DB.NewDBParameter("@p2", user.AgentID)).Rows.Count > 0;
            }
            else
            {
                visible = Utils.FixDbNull<int>(ticketdata.Rows[0]["fromuserid"]) == user.UserID;
            }
            if (!visible)
            {
                ticketdata = null;
                throw new CustomException("Ticket #" + ticketid + " does not exist or you have no access to it.");
            }

            subtype = Utils.FixDbNull<int>(ticketdata.Rows[0]["notetype"]);
            notes = DB.ExecuteDataset(@"SELECT TOP " + maxnotesperpage + @" htblnotes.*, htblusers.name
                                        FROM htblnotes
                                        LEFT JOIN htblusers ON htblusers.userid = htblnotes.userid
                                        WHERE htblnotes.ticketid = @p1
                                        ORDER BY htblnotes.noteid DESC", DB.NewDBParameter("@p1", ticketid));
        }
    }
}
