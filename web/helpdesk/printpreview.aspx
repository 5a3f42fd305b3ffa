<%@ Page Language="C#" AutoEventWireup="true" Inherits="helpdesk_printpreview" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    protected DataTable notes, ticketdata;
    protected int subtype, maxnotesperpage = int.MaxValue;

    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.User.Current().CheckUserWebsiteAccess();
        GARTATRO.WS.TicketNotes.Load(sender, e, ref notes, ref ticketdata, ref subtype, ref maxnotesperpage);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Print preview</title></head>
<body onload="window.print()">
  <h1 id="ticket">#<%= ticketdata.Rows[0]["ticketid"] %> <%= HttpUtility.HtmlEncode(ticketdata.Rows[0]["subject"]) %></h1>
  <p id="from"><%= HttpUtility.HtmlEncode(ticketdata.Rows[0]["fromname"]) %></p>
  <% foreach (DataRow note in notes.Rows) { %>
  <div class="note" data-id="<%= note["noteid"] %>"><b><%= HttpUtility.HtmlEncode(note["name"]) %></b><p><%= HttpUtility.HtmlEncode(note["note"]) %></p></div>
  <% } %>
</body>
</html>
