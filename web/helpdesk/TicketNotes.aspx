<%@ Page Language="C#" AutoEventWireup="true" Inherits="helpdesk_TicketNotes" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head><title>Ticket notes</title></head>
<body>
  <h1 id="ticket">#<%= ticketdata.Rows[0]["ticketid"] %> <%= HttpUtility.HtmlEncode(ticketdata.Rows[0]["subject"]) %></h1>
  <p id="subtype"><%= subtype %></p>
  <ul id="notes">
    <% foreach (DataRow note in notes.Rows) { %>
    <li data-id="<%= note["noteid"] %>"><%= HttpUtility.HtmlEncode(note["name"]) %>: <%= HttpUtility.HtmlEncode(note["note"]) %></li>
    <% } %>
  </ul>
</body>
</html>
