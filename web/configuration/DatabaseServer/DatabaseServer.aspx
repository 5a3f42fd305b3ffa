<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="Settings.master" Inherits="GARTATRO.WS.DatabaseServerPage" %>
<%@ Import Namespace="System.Data" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h1>Scanning server <span id="scanserver"><%= H(Scanserver) %></span></h1>
  <ul id="servers">
  <% foreach (DataRow r in Servers.Rows) { %>
    <li><a href="DatabaseServer.aspx?Server=<%= HttpUtility.UrlEncode(r["Servername"].ToString()) %>"><%= H(r["Servername"]) %></a></li>
  <% } %>
  </ul>
  <asp:Literal ID="proxyhash" runat="server" />
  <table>
    <tr><td>Password</td><td><asp:TextBox ID="proxyPassword" runat="server" TextMode="Password" /></td></tr>
    <tr><td>DELHIST</td><td><asp:CheckBox ID="DELHIST" runat="server" /></td></tr>
    <tr><td>REFRADCOMP</td><td><asp:CheckBox ID="REFRADCOMP" runat="server" /></td></tr>
    <tr><td>REFRADUSERS</td><td><asp:CheckBox ID="REFRADUSERS" runat="server" /></td></tr>
    <tr><td>RMADUSER</td><td><asp:CheckBox ID="RMADUSER" runat="server" /></td></tr>
    <tr><td>RMDIUSER</td><td><asp:CheckBox ID="RMDIUSER" runat="server" /></td></tr>
    <tr><td>MAKEACTIVE</td><td><asp:CheckBox ID="MAKEACTIVE" runat="server" /></td></tr>
    <tr><td>DELCOMP</td><td><asp:CheckBox ID="DELCOMP" runat="server" /></td></tr>
    <tr><td>NACOMP</td><td><asp:CheckBox ID="NACOMP" runat="server" /></td></tr>
    <tr><td>RMADCOMP</td><td><asp:CheckBox ID="RMADCOMP" runat="server" /></td></tr>
    <tr><td>NAADCOMP</td><td><asp:CheckBox ID="NAADCOMP" runat="server" /></td></tr>
    <tr><td>RMDICOMP</td><td><asp:CheckBox ID="RMDICOMP" runat="server" /></td></tr>
    <tr><td>NADICOMP</td><td><asp:CheckBox ID="NADICOMP" runat="server" /></td></tr>
    <tr><td>chkscanevwarning</td><td><asp:CheckBox ID="chkscanevwarning" runat="server" /></td></tr>
    <tr><td>chkscanevinformation</td><td><asp:CheckBox ID="chkscanevinformation" runat="server" /></td></tr>
    <tr><td>chkscanevsuccess</td><td><asp:CheckBox ID="chkscanevsuccess" runat="server" /></td></tr>
    <tr><td>chkscanevfailure</td><td><asp:CheckBox ID="chkscanevfailure" runat="server" /></td></tr>
    <tr><td>enableProxy</td><td><asp:CheckBox ID="enableProxy" runat="server" /></td></tr>
    <tr><td>enableProxyAuth</td><td><asp:CheckBox ID="enableProxyAuth" runat="server" /></td></tr>
    <tr><td>enableWarrantyScanning</td><td><asp:CheckBox ID="enableWarrantyScanning" runat="server" /></td></tr>
    <tr><td>renamedComputerDetection</td><td><asp:CheckBox ID="renamedComputerDetection" runat="server" /></td></tr>
    <tr><td>KEEPSCANLOGS</td><td><asp:CheckBox ID="KEEPSCANLOGS" runat="server" /></td></tr>
    <tr><td>DELETESCANLOGS</td><td><asp:CheckBox ID="DELETESCANLOGS" runat="server" /></td></tr>
    <tr><td>UseFileEncryption</td><td><asp:CheckBox ID="UseFileEncryption" runat="server" /></td></tr>
    <tr><td>fallbackScanning</td><td><asp:CheckBox ID="fallbackScanning" runat="server" /></td></tr>
    <tr><td>DELHISTDAYS</td><td><asp:TextBox ID="DELHISTDAYS" runat="server" /></td></tr>
    <tr><td>DELEVENTDAYS</td><td><asp:TextBox ID="DELEVENTDAYS" runat="server" /></td></tr>
    <tr><td>DELSYSLOGDAYS</td><td><asp:TextBox ID="DELSYSLOGDAYS" runat="server" /></td></tr>
    <tr><td>DELLOGONINFO</td><td><asp:TextBox ID="DELLOGONINFO" runat="server" /></td></tr>
    <tr><td>DELDEPLOYMENTLOGDAYS</td><td><asp:TextBox ID="DELDEPLOYMENTLOGDAYS" runat="server" /></td></tr>
    <tr><td>DELCOMPDAYS</td><td><asp:TextBox ID="DELCOMPDAYS" runat="server" /></td></tr>
    <tr><td>NACOMPDAYS</td><td><asp:TextBox ID="NACOMPDAYS" runat="server" /></td></tr>
    <tr><td>DELUptimeDays</td><td><asp:TextBox ID="DELUptimeDays" runat="server" /></td></tr>
    <tr><td>delconfigurationlogdays</td><td><asp:TextBox ID="delconfigurationlogdays" runat="server" /></td></tr>
    <tr><td>delloginlogdays</td><td><asp:TextBox ID="delloginlogdays" runat="server" /></td></tr>
    <tr><td>delPerformanceCounterDays</td><td><asp:TextBox ID="delPerformanceCounterDays" runat="server" /></td></tr>
    <tr><td>KEEPSCANLOGSDAYS</td><td><asp:TextBox ID="KEEPSCANLOGSDAYS" runat="server" /></td></tr>
    <tr><td>Listenport</td><td><asp:TextBox ID="Listenport" runat="server" /></td></tr>
    <tr><td>ConcurrentThreads</td><td><asp:TextBox ID="ConcurrentThreads" runat="server" /></td></tr>
    <tr><td>IPscanThreads</td><td><asp:TextBox ID="IPscanThreads" runat="server" /></td></tr>
    <tr><td>MaxDeploymentThreads</td><td><asp:TextBox ID="MaxDeploymentThreads" runat="server" /></td></tr>
    <tr><td>proxyName</td><td><asp:TextBox ID="proxyName" runat="server" /></td></tr>
    <tr><td>proxyPort</td><td><asp:TextBox ID="proxyPort" runat="server" /></td></tr>
    <tr><td>proxyLogin</td><td><asp:TextBox ID="proxyLogin" runat="server" /></td></tr>
    <tr><td>proxyDomain</td><td><asp:TextBox ID="proxyDomain" runat="server" /></td></tr>
    <tr><td>ProxyTimeout</td><td><asp:TextBox ID="ProxyTimeout" runat="server" /></td></tr>
  </table>
  <input type="hidden" name="chkr" value="<%= H(Scanserver) %>" />
  <input type="hidden" name="chksm" />
  <p><input type="submit" value="Save" onclick="chksum(this.form)" /></p>
  <script src="../../js/chksm.js"></script>
  <script>
    // The handler saves only when chksm is the code's checksum (js/chksm.js) of chkr.
    function chksum(f) {
      f.elements['chksm'].value = chksm(f.elements['chkr'].value);
    }
  </script>
</asp:Content>
