<%@ Page Language="C#" AutoEventWireup="true" Inherits="UpgradeInProgress" EnableViewState="false" %>
<% if (String.IsNullOrEmpty(Request["action"]) || Request["action"].ToLower() == "schema") { %><!DOCTYPE html>
<html>
<head><title>Upgrade in progress</title></head>
<body>
  <h1>The database is being upgraded</h1>
  <p>Schema version: <span id="schema"><%= CurrentSchema %></span></p>
  <p>Server upgrading the database: <span id="server"><%: ServerCurrentlyUpdating %></span></p>
  <p><a href="UpgradeInProgress.aspx?action=checkready">Ready?</a></p>
</body>
</html>
<% } %>
