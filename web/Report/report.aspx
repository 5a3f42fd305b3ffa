<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.ReportPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title><%= HttpUtility.HtmlEncode(ReportTitle) %></title></head>
<body>
  <h1 id="reporttitle"><%= HttpUtility.HtmlEncode(ReportTitle) %></h1>
  <p><%= LicensedAssets %> assets.
    <% if (!IsReadonly) { %><a id="editlink" href="<%= GARTATRO.General.PathPrefix() %>configuration/Report/EditReport.aspx?det=<%= HttpUtility.UrlEncode(ReportName) %><%= DbParams %>">Edit report</a><% } %></p>
  <asp:GridView ID="Changes" runat="server" />
  <p>Rows: <span id="total"></span> <span id="error"></span></p>
  <table id="grid" border="1"><thead><tr></tr></thead><tbody></tbody></table>
  <script type="text/javascript">
    var x = new XMLHttpRequest();
    x.open("GET", "reportjson.aspx?<%= Url %>&top=100&page=1");
    x.onload = function () {
      var r = JSON.parse(x.responseText), head = "", body = "";
      if (r.Error) { document.getElementById("error").textContent = r.Emsg; return; }
      document.getElementById("total").textContent = r.Emsg;
      r.Columns.forEach(function (c) { head += "<th>" + c + "</th>"; });
      r.AddedRows.forEach(function (row) { body += "<tr><td>" + row.join("</td><td>") + "</td></tr>"; });
      document.querySelector("#grid thead tr").innerHTML = head;
      document.querySelector("#grid tbody").innerHTML = body;
    };
    x.send();
  </script>
</body>
</html>
