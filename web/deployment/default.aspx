<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.DeploymentPage" %>
<%@ Import Namespace="System.Data" %>
<% if (ShowPage) { %><!DOCTYPE html>
<html>
<head><title>Deployment</title></head>
<body>
  <h1>Deployment</h1>
  <p><a href="default.aspx">Start</a> | <a href="default.aspx?action=loadpackages">Packages</a> |
    <a href="../configuration/Deployment/DeploymentSchedules.aspx">Schedules and configurations</a> |
    <a href="../configuration/Deployment/PackageShares.aspx">Package shares</a></p>
<% if (Action == null) { %>
  <p>Licensed assets: <span id="licensedAssets"><%= LicensedAssets %></span></p>
  <h2>Scanning servers</h2>
  <table id="servers">
  <% foreach (DataRow r in Servers.Rows) { %>
    <tr><td><%= H(r["Servername"]) %></td><td><a href="default.aspx?action=clearlogs&amp;ServerName=<%= U(r["Servername"]) %>">Clear deployment logs</a></td></tr>
  <% } %>
  </table>
  <form method="get" action="default.aspx"><input type="hidden" name="action" value="changerunmode" />
    Default run mode <select name="runMode"><option value="-1">Select on deployment</option><option value="1">System account</option><option value="2">Scanning credentials</option><option value="3">Currently logged on</option></select>
    <input type="submit" value="Save" /></form>
<% } %>
<% if (Action == "loadpackages") { %>
  <h2>Packages</h2>
  <table id="packages">
    <tr><th>Enabled</th><th>Name</th><th>ID</th><th></th></tr>
  <% foreach (DataRow r in Packages.Rows) { %>
    <tr><td><%= H(r["Enabled"]) %></td><td><a href="default.aspx?action=getsteps&amp;id=<%= r["PackageID"] %>"><%= H(r["PackageName"]) %></a></td><td><%= r["PackageID"] %></td>
      <td><a href="default.aspx?action=duplicatepackage&amp;packageid=<%= r["PackageID"] %>">Duplicate</a>
        <a href="default.aspx?action=exportpackage&amp;PackageID=<%= r["PackageID"] %>">Export</a>
        <a href="default.aspx?action=delpackage&amp;packageID=<%= r["PackageID"] %>&amp;packagename=<%= U(r["PackageName"]) %>">Delete</a>
        <a href="default.aspx?action=cascadepackage&amp;id=<%= r["PackageID"] %>">Delete with its configurations</a></td></tr>
  <% } %>
  </table>
  <form method="post" action="default.aspx?action=importpackage" enctype="multipart/form-data">
    Import a package (XML) <input type="file" name="XML" accept="text/xml" /> <input type="submit" value="Import" /></form>
<% } %>
<% if (Action == null || Action == "loadpackages") { %>
  <h2>New package</h2>
  <form id="form1" runat="server" action="default.aspx"><input type="hidden" name="action" value="addpackage" />
    <p>Name <input name="packageName" /> Description <input name="description" /></p>
    <p>Maximum duration: hours <input name="timeOutHours" value="0" size="3" /> minutes <input name="timeOutMins" value="30" size="3" /></p>
    <p>Final action <select name="shutdownOption"><option value="0">None</option><option value="1">Shutdown</option><option value="2">Reboot</option></select>
      after hours <input name="shutdownHour" value="0" size="3" /> minutes <input name="shutdownMin" value="0" size="3" /> seconds <input name="shutdownSec" value="0" size="3" /></p>
    <p><label><input type="checkbox" name="rescan" /> Rescan after deployment</label>
      Run mode <select name="runMode"><option value="-1">Select on deployment</option><option value="1">System account</option><option value="2">Scanning credentials</option><option value="3">Currently logged on</option></select></p>
    <p><input type="submit" value="Add package" /></p>
  </form>
<% } %>
<% if ((Action == "getsteps" || Action == "editpackage") && CurrentPackage != null) { var id = CurrentPackage["PackageID"]; %>
  <h2>Package <%= H(CurrentPackage["PackageName"]) %></h2>
  <table id="package">
    <tr><td>Description</td><td><%= H(CurrentPackage["Description"]) %></td></tr>
    <tr><td>Enabled</td><td><%= H(CurrentPackage["Enabled"]) %></td></tr>
    <tr><td>Maximum duration (s)</td><td><%= H(CurrentPackage["Timeout"]) %></td></tr>
    <tr><td>Final action / after (s)</td><td><%= H(CurrentPackage["ShutdownOption"]) %> / <%= H(CurrentPackage["ShutdownTime"]) %></td></tr>
    <tr><td>Rescan</td><td><%= H(CurrentPackage["Rescan"]) %></td></tr>
    <tr><td>Run mode</td><td><%= H(CurrentPackage["RunMode"]) %></td></tr>
    <tr><td>Changed</td><td><%= H(CurrentPackage["Changedby"]) %> <%= H(CurrentPackage["Lastchanged"]) %></td></tr>
  </table>
  <form method="get" action="default.aspx"><input type="hidden" name="action" value="editpackagename" /><input type="hidden" name="PackageID" value="<%= id %>" />Name <input name="value" value="<%= H(CurrentPackage["PackageName"]) %>" /> <input type="submit" value="Save" /></form>
  <form method="get" action="default.aspx"><input type="hidden" name="action" value="editpackagedescription" /><input type="hidden" name="id" value="<%= id %>" />Description <input name="value" value="<%= H(CurrentPackage["Description"]) %>" /> <input type="submit" value="Save" /></form>
  <form method="get" action="default.aspx"><input type="hidden" name="action" value="edittimeout" /><input type="hidden" name="id" value="<%= id %>" />Maximum duration: hours <input name="hours" value="0" size="3" /> minutes <input name="mins" value="30" size="3" /> <input type="submit" value="Save" /></form>
  <form method="get" action="default.aspx"><input type="hidden" name="action" value="editshutdownoption" /><input type="hidden" name="id" value="<%= id %>" />Final action <select name="value"><option value="0">None</option><option value="1">Shutdown</option><option value="2">Reboot</option></select> <input type="submit" value="Save" /></form>
  <form method="get" action="default.aspx"><input type="hidden" name="action" value="editshutdowntime" /><input type="hidden" name="id" value="<%= id %>" />Final action after hours <input name="hours" value="0" size="3" /> minutes <input name="mins" value="0" size="3" /> seconds <input name="secs" value="0" size="3" /> <input type="submit" value="Save" /></form>
  <form method="get" action="default.aspx"><input type="hidden" name="action" value="editenabled" /><input type="hidden" name="packageID" value="<%= id %>" />Enabled <select name="enabled"><option value="1">Yes</option><option value="0">No</option></select> <input type="submit" value="Save" /></form>
  <form method="get" action="default.aspx"><input type="hidden" name="action" value="editrescan" /><input type="hidden" name="id" value="<%= id %>" />Rescan <select name="value"><option value="True">Yes</option><option value="False">No</option></select> <input type="submit" value="Save" /></form>
  <form method="get" action="default.aspx"><input type="hidden" name="action" value="editrunmode" /><input type="hidden" name="id" value="<%= id %>" />Run mode <select name="value"><option value="-1">Select on deployment</option><option value="1">System account</option><option value="2">Scanning credentials</option><option value="3">Currently logged on</option></select> <input type="submit" value="Save" /></form>
  <h3>Steps</h3>
  <table id="steps">
    <tr><th>Nr</th><th>Name</th><th>Type</th><th>On success</th><th>On failure</th><th></th></tr>
  <% for (int i = 0; i < Steps.Rows.Count; i++) { DataRow r = Steps.Rows[i]; %>
    <tr><td><%= r["StepNr"] %></td><td><%= H(r["StepName"]) %></td><td><%= H(r["StepType"]) %></td><td><%= r["OnSuccess"] %></td><td><%= r["OnFailure"] %></td>
      <td><a href="default.aspx?action=editStep&amp;id=<%= id %>&amp;stepId=<%= r["PackageStepID"] %>">Edit</a>
        <a href="default.aspx?action=delstep&amp;stepID=<%= r["PackageStepID"] %>">Delete</a>
      <% if (i > 0) { DataRow p = Steps.Rows[i - 1]; %>
        <a href="default.aspx?action=changestepnr&amp;packageID=<%= id %>&amp;stepID=<%= r["PackageStepID"] %>&amp;stepNr=<%= r["StepNr"] %>&amp;swapID=<%= p["PackageStepID"] %>&amp;swapNr=<%= p["StepNr"] %>">Move up</a>
      <% } %></td></tr>
  <% } %>
  </table>
  <p><a href="default.aspx?action=addStep&amp;id=<%= id %>">Add a step</a></p>
<% } %>
<% if (Action == "addstep" || Action == "editstep") { %>
  <h2><%= Action == "addstep" ? "New step" : "Step " + H(CurrentStep["StepName"]) %></h2>
  <p>Steps of this package:</p>
  <table id="steps">
  <% foreach (DataRow r in Steps.Rows) { %>
    <tr><td><%= r["StepNr"] %></td><td><%= H(r["StepName"]) %></td><td><%= H(r["StepType"]) %></td></tr>
  <% } %>
  </table>
  <form id="form2" runat="server">
    <p>Name <input name="stepName" value="<%= CurrentStep == null ? "" : H(CurrentStep["StepName"]) %>" />
      Type <select name="type"><% foreach (DataRow t in StepTypes.Rows) { %><option value="<%= t["StepType"] %>"<%= CurrentStep != null && Convert.ToString(CurrentStep["StepType"]) == Convert.ToString(t["StepType"]) ? " selected" : "" %>><%= H(t["StepTypeName"]) %></option><% } %></select>
      On success go to <input name="success" size="3" value="<%= CurrentStep == null ? "" : H(CurrentStep["OnSuccess"]) %>" /> on failure <input name="fail" size="3" value="<%= CurrentStep == null ? "" : H(CurrentStep["OnFailure"]) %>" /></p>
    <p>Path <input name="path" value="<%= CurrentStep == null ? "" : H(CurrentStep["Path"]) %>" /> Command <input name="command" value="<%= CurrentStep == null ? "" : H(CurrentStep["Commandline"]) %>" />
      Parameters <input name="parameters" value="<%= CurrentStep == null ? "" : H(CurrentStep["Parameters"]) %>" /> Success codes <input name="succesCodes" value="<%= CurrentStep == null ? "0" : H(CurrentStep["Exitcodes"]) %>" />
      <label><input type="checkbox" name="editMode" /> Edit mode</label></p>
    <p>MSI: operation <input name="msiOperation" /> quiet <input name="msiQuiet" /> no restart <input name="msiNoRestart" />
      uninstall name <input name="MSIName" value="<%= CurrentStep == null ? "" : H(CurrentStep["MSIName"]) %>" /> version <input name="MSIVersion" value="<%= CurrentStep == null ? "" : H(CurrentStep["MSIVersion"]) %>" /></p>
    <p>Process name <input name="processName" /> force <input name="forceParam" /> child processes <input name="childKillParam" /></p>
    <p>Conditions (JSON: id → [type, condition id or new_n, specification one, specification two, condition name id, value])
      <textarea name="conditions" rows="3" cols="60"></textarea></p>
    <p><input type="submit" value="Save step" /></p>
  </form>
  <% if (StepConditions != null) { %>
  <h3>Conditions</h3>
  <table id="conditions"><% foreach (DataRow c in StepConditions.Rows) { %>
    <tr><td><%= c["ConditionID"] %></td><td><%= H(c["ConditionType"]) %></td><td><%= H(c["SpecificationOne"]) %></td><td><%= H(c["SpecificationTwo"]) %></td><td><%= H(c["ConditionName"]) %></td><td><%= H(c["Value"]) %></td></tr>
  <% } %></table>
  <% } %>
  <h3>Condition types</h3>
  <ul id="conditionTypes"><% foreach (DataRow t in ConditionTypes.Rows) { int typeId = Convert.ToInt32(t["ConditionTypeID"]); %>
    <li><%= typeId %> <%= H(t["TypeName"]) %>: <% foreach (DataRow n in ConditionNames[typeId].Rows) { %><%= n["ConditionNameID"] %> <%= H(n["ConditionName"]) %>; <% } %></li>
  <% } %></ul>
  <h3>Operating systems</h3>
  <ul id="oss"><% foreach (string os in Oss) { %><li><%= H(os) %></li><% } %></ul>
  <% if (Software != null) { %>
  <h3>Software</h3>
  <table id="software"><% foreach (DataRow s in Software.Rows) { %><tr><td><%= H(s["SoftwareName"]) %></td><td><%= H(s["SoftwareVersion"]) %></td></tr><% } %></table>
  <% } %>
<% } %>
</body>
</html>
<% } %>
