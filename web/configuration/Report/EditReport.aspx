<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.EditReportPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Report editor</title></head>
<body>
  <h1>Report editor</h1>
  <p><a id="prevlink" href="<%= PrevLink %>">Back to the report</a>
    <% if (LastSaved != "") { %>Last saved <%= HttpUtility.HtmlEncode(LastSaved) %> by <%= HttpUtility.HtmlEncode(LastSavedBy) %><% } %></p>
  <form id="editor" method="post" action="EditReportActions.aspx">
    <input type="hidden" name="action" value="savereport" />
    <input type="hidden" name="det" value="<%= HttpUtility.HtmlEncode(Request["det"]) %>" />
    <p><label>Title <input type="text" name="title" value="<%= HttpUtility.HtmlEncode(ReportTitle) %>" <%= ShowTitle ? "" : "readonly" %> /></label></p>
    <p><textarea id="query" name="query" rows="12" cols="120"><%= HttpUtility.HtmlEncode(Builder.SQL) %></textarea></p>
    <p><input type="submit" value="Save" /> <span id="message"></span></p>
  </form>
  <h2>Database objects</h2>
  <% foreach (var node in Builder.MetadataStructure.Items) { %>
  <h3><%= HttpUtility.HtmlEncode(node.Caption) %></h3>
  <ul class="objects">
    <% foreach (var item in Builder.MetadataStructure.GetObjects(node)) { %>
    <li><%= HttpUtility.HtmlEncode(item.Name) %>: <%= HttpUtility.HtmlEncode(string.Join(", ", item.Items.ConvertAll(f => f.Name))) %></li>
    <% } %>
  </ul>
  <% } %>
  <script type="text/javascript">
    document.getElementById("editor").onsubmit = function () {
      var f = this, x = new XMLHttpRequest();
      x.open("POST", f.action);
      x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
      x.onload = function () {
        var r = JSON.parse(x.responseText);
        document.getElementById("message").innerHTML = r.Emsg + (r.Error ? "" : " <a href='<%= GARTATRO.General.PathPrefix() %>Report/report.aspx?det=" + r.ReturnValues.Det + "'>Open</a>");
        if (!r.Error) f.det.value = r.ReturnValues.Det;
      };
      x.send(new URLSearchParams(new FormData(f)).toString());
      return false;
    };
  </script>
</body>
</html>
