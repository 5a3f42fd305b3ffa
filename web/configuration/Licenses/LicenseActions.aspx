<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="GARTATRO.WS.Configuration.LicenseActionsPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Licences</title></head>
<body>
  <form id="form1" runat="server" enctype="multipart/form-data">
    <h1>Licences <asp:Literal ID="CurrencySymbol" runat="server" /></h1>
    <p><a href="LicenseTracking.aspx">Licence tracking</a>
      <a href="LicenseActions.aspx?action=getsoftwarelist&amp;id=-1&amp;sEcho=1&amp;iDisplayStart=0&amp;iDisplayLength=100">Software without a licence</a>
      <a href="LicenseActions.aspx?action=getsqllicenseslist&amp;id=-1&amp;sEcho=1&amp;iDisplayStart=0&amp;iDisplayLength=100">SQL Servers without a licence</a></p>
    <asp:GridView ID="Results" runat="server" EnableViewState="false" />
    <asp:GridView ID="LicenseTypes" runat="server" EnableViewState="false" />
    <h2>Add licences</h2>
    <p><label>Licence (id, -1 for new OS licences) <input name="id" value="-1" /></label>
      <label>Add to <select name="to"><option value="licenses">software licences</option><option value="os">OS licences</option><option value="sql">SQL Server licences</option></select></label>
      <label>Selected (software: [["name","version"]]; OS: ["os"]; SQL Server: a name; servers: [["version","edition","asset"]]) <input name="selected" /></label></p>
    <p><button type="submit" formaction="LicenseActions.aspx?action=addsoftware">Add software</button>
      <button type="submit" formaction="LicenseActions.aspx?action=addos">Add OS</button>
      <button type="submit" formaction="LicenseActions.aspx?action=addsqllicense">Add SQL Server licence</button>
      <button type="submit" formaction="LicenseActions.aspx?action=addsqlserver">Add servers to the SQL Server licence</button></p>
    <h2>Add an order to the licence above</h2>
    <p><label>Order date <input name="Orderdate" /></label> <label>Number <input name="Ordernumber" /></label>
      <label>Licences <input name="Nrlicenses" /></label> <label>Price per licence <input name="Priceperlicense" /></label>
      <label>Key <input name="Licensekey" /></label> <label>Comments <input name="Comments" /></label>
      <label>SQL Server order type <select name="type"><option value="">CAL</option><option value="server">server</option></select></label>
      <button type="submit" formaction="LicenseActions.aspx?action=addorder">Add order</button></p>
    <h2>Add a document to the licence above</h2>
    <p><asp:FileUpload ID="fileupload" runat="server" /> <label>Name <asp:TextBox ID="docname" runat="server" /></label>
      <label>Comment <asp:TextBox ID="doccomment" runat="server" /></label>
      <button type="submit" formaction="LicenseActions.aspx?action=adddoc">Add document</button></p>
  </form>
  <h2>Delete a licence or a SQL Server</h2>
  <form method="post" action="LicenseActions.aspx?action=dellicense">Software licence <input name="LicenseidID" /><button>Delete</button></form>
  <form method="post" action="LicenseActions.aspx?action=deloslicense">OS licence <input name="LicenseidID" /><button>Delete</button></form>
  <form method="post" action="LicenseActions.aspx?action=delsqllicense">SQL Server licence <input name="LicenseID" /><button>Delete</button></form>
  <form method="post" action="LicenseActions.aspx?action=delsqlserver">SQL Server of a licence <input name="SubServerID" /><button>Delete</button></form>
  <h2>A software or OS row for the lists</h2>
  <form method="post" action="LicenseActions.aspx?action=addnewsoftlicense">Name <input name="name" /> version <input name="version" /> publisher <input name="publisher" /><button>Add software</button></form>
  <form method="post" action="LicenseActions.aspx?action=addnewos">OS <input name="addOS" /><button>Add OS</button></form>
</body>
</html>
