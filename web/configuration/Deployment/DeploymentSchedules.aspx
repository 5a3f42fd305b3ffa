<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.DeploymentSchedulesPage" %>
<%@ Import Namespace="System.Data" %>
<% if (ShowPage) { %><!DOCTYPE html>
<html>
<head><title>Deployment schedules and configurations</title></head>
<body>
  <h1>Deployment schedules and configurations</h1>
  <p><a href="../../deployment/default.aspx">Deployment</a> | <a href="DeploymentSchedules.aspx?action=loadschedules">Schedules</a> |
    <a href="DeploymentSchedules.aspx?action=loadconfigs">Configurations</a> | <a href="DeploymentSchedules.aspx?action=addconfig">New configuration</a></p>
<% if (Action == null) { %>
  <p>Licensed assets: <span id="licensedAssets"><%= LicensedAssets %></span></p>
<% } %>
<% if (Action == "loadschedules") { %>
  <h2>Schedules</h2>
  <table id="schedules">
    <tr><th>Name</th><th>ID</th><th>Start</th><th>Mode</th><th></th></tr>
  <% foreach (DataRow r in Schedules.Rows) { %>
    <tr><td><%= H(r["ScheduleName"]) %></td><td><%= r["ScheduleID"] %></td><td><%= H(r["StartTime"]) %></td><td><%= H(r["ExecutionMode"]) %></td>
      <td><a href="DeploymentSchedules.aspx?action=editschedule&amp;scheduleID=<%= r["ScheduleID"] %>">Edit</a>
        <a href="DeploymentSchedules.aspx?action=delschedule&amp;ScheduleID=<%= r["ScheduleID"] %>">Delete</a>
        <a href="DeploymentSchedules.aspx?action=cascadeschedules&amp;id=<%= r["ScheduleID"] %>">Delete with its configurations</a></td></tr>
  <% } %>
  </table>
<% } %>
<% if (Action == null || Action == "editschedule") { %>
  <h2><%= CurrentSchedule == null ? "New schedule" : "Schedule " + H(CurrentSchedule["ScheduleName"]) %></h2>
  <form id="form1" runat="server" onsubmit="var s = this.querySelectorAll('[data-mode]'); for (var i = 0; i < s.length; i++) s[i].disabled = s[i].getAttribute('data-mode') != this.executionMode.value;"><% if (CurrentSchedule == null) { %><input type="hidden" name="action" value="addschedule" /><% } %>
    <p>Name <input name="name" value="<%= CurrentSchedule == null ? "" : H(CurrentSchedule["ScheduleName"]) %>" />
      Start (<%= H(GARTATRO.User.Current().DateTimeFormat) %>) <input name="startTime" />
      Mode <select name="executionMode"><option>Once</option><option>Interval</option><option>Daily</option><option>Weekly</option><option>Monthly</option></select></p>
    <p>Interval: days <input name="repeatDays" size="3" /> hours <input name="repeatHours" size="3" /> minutes <input name="repeatMins" size="3" /></p>
    <p>Daily: <select name="DayExecuteTimes" data-mode="Daily"><option>once</option><option>repeat</option></select> every <input name="DayInterval" size="3" /> hours</p>
    <p>Weekly: days (1 Sunday … 7 Saturday, comma list) <input name="repeatWeekDays" /> <select name="WeekExecuteTimes" data-mode="Weekly"><option>once</option><option>repeat</option></select> every <input name="WeekInterval" size="3" /> hours</p>
    <p>Monthly: days of the month in the interval's days field, <select name="MonthExecuteTimes" data-mode="Monthly"><option>once</option><option>repeat</option></select> every <input name="MonthInterval" size="3" /> hours</p>
    <p><input type="submit" value="Save schedule" /></p>
  </form>
<% } %>
<% if (Action == "loadconfigs") { %>
  <h2>Configurations</h2>
  <table id="configs">
    <tr><th>ID</th><th>Package</th><th>Schedule</th><th>Asset group</th><th>Report</th><th>Assets</th><th>Enabled</th><th>Last run</th><th></th></tr>
  <% foreach (DataRow r in Configs.Rows) { int cid = Convert.ToInt32(r["ConfigID"]); string names = "&amp;package=" + HttpUtility.UrlEncode(Convert.ToString(r["PackageName"])) + "&amp;schedule=" + HttpUtility.UrlEncode(Convert.ToBoolean(r["DeployAfterScan"]) ? "After scanning" : Convert.ToString(r["ScheduleName"])); %>
    <tr><td><%= cid %></td><td><%= H(r["PackageName"]) %></td><td><%= Convert.ToBoolean(r["DeployAfterScan"]) ? "After scanning" : H(r["ScheduleName"]) %></td><td><%= H(r["AssetGroup"]) %></td><td><%= H(r["Reporttitle"]) %></td>
      <td><%= H(string.Join(", ", SelectedAssets[cid])) %></td><td><%= H(r["Enabled"]) %></td>
      <td><%= Execution.ContainsKey(cid.ToString()) ? (Execution[cid.ToString()] == DateTime.MinValue ? "Never" : H(Execution[cid.ToString()])) : "" %></td>
      <td><a href="DeploymentSchedules.aspx?action=editconfig&amp;configID=<%= cid %>">Edit</a>
        <a href="DeploymentSchedules.aspx?action=chkconfigtbl&amp;ID=<%= cid %>&amp;enabled=<%= Convert.ToBoolean(r["Enabled"]) ? 0 : 1 %><%= names %>"><%= Convert.ToBoolean(r["Enabled"]) ? "Disable" : "Enable" %></a>
        <a href="DeploymentSchedules.aspx?action=delconfig&amp;ID=<%= cid %><%= names %>">Delete</a>
        <a href="DeploymentSchedules.aspx?action=showlastexecuted&amp;ConfigID=<%= cid %>">Last executed</a></td></tr>
  <% } %>
  </table>
<% } %>
<% if (Action == "showlastexecuted") { %>
  <h2>Last executed</h2>
  <table id="executions">
  <% foreach (var x in Executions) { %>
    <tr><td><%= H(x.Key) %></td><td><%= x.Value == DateTime.MinValue ? "Never" : H(x.Value.ToString(GARTATRO.User.Current().DateTimeFormat)) %></td></tr>
  <% } %>
  </table>
<% } %>
<% if (Action == "addconfig" || Action == "editconfig") { %>
  <h2><%= CurrentConfig == null ? "New configuration" : "Configuration " + CurrentConfig["PackageScheduleID"] %></h2>
  <form id="form2" runat="server">
    <p>Package <select name="package"><% foreach (DataRow r in Packages.Rows) { %><option value="<%= r["PackageID"] %>"><%= H(r["PackageName"]) %></option><% } %></select>
      Run mode (when the package leaves it to the deployment) <select name="runMode"><option value="1">System account</option><option value="2">Scanning credentials</option><option value="3">Currently logged on</option></select></p>
    <p>Assets <select name="assetType"><option value="1">Asset group</option><option value="0">Report</option><option value="2">Assets</option></select>
      group <select name="assetGroup"><% foreach (DataRow r in AssetGroups.Rows) { %><option value="<%= r["AssetGroupID"] %>"><%= H(r["AssetGroup"]) %></option><% } %></select>
      report <select name="report"><% foreach (DataRow r in Reports.Rows) { %><option value="<%= H(r["Reportquery"]) %>"><%= H(r["ReportName"]) %></option><% } %></select>
      asset IDs <input name="assets" value="<%= SelectedAsset == null ? "" : H(string.Join(",", System.Linq.Enumerable.Select(SelectedAsset.AsEnumerable(), a => a["AssetID"].ToString()))) %>" /></p>
    <p>Run <select name="executionPlan"><option value="0">on a schedule</option><option value="1">after scanning</option></select>
      schedule <select name="schedule"><% foreach (DataRow r in Schedules.Rows) { %><option value="<%= r["ScheduleID"] %>"><%= H(r["ScheduleName"]) %></option><% } %></select></p>
    <p>Retry <select name="retry"><option value="0">No</option><option value="1">Yes</option></select> after <input name="retryTime" value="0" size="3" /> hours
      <label><input type="checkbox" name="WakeOnLan" /> Wake on LAN</label>, boot time <input name="WakeOnLanTime" value="5" size="3" /> minutes</p>
    <p><input type="submit" value="Save configuration" /></p>
  </form>
<% } %>
</body>
</html>
<% } %>
