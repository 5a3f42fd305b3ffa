<%@ Page Language="C#" AutoEventWireup="true" Inherits="scanning_Credentials_Default" %>
<!DOCTYPE html>
<html>
<head><title>Scanning credentials</title></head>
<body>
  <h1>Scanning credentials</h1>
  <ul id="credentialpages">
    <li><a href="CurrentCredentials.aspx">Credentials</a></li>
    <li><a href="CredentialsMappings.aspx">Credential mappings</a></li>
  </ul>
  <form method="post" action="credentialsactions.aspx?action=addcredential">
    Name <input name="credname" /> User name <input name="username" /> Password <input type="password" name="password" />
    Type <select name="credtype"><option value="1">Windows</option><option value="2">SNMP v1</option><option value="5">SNMP v2/3</option></select>
    Global <input type="checkbox" name="global" />
    <input type="submit" value="Add" />
  </form>
  <form method="post" action="credentialsactions.aspx?action=editcredential">
    Credential (id) <input name="credid" /> name <input name="credname" /> user name <input name="username" />
    password (empty keeps it) <input type="password" name="password" />
    <input type="submit" value="Change" />
  </form>
  <form method="post" action="credentialsactions.aspx?action=deletecredential">
    Credential (id) <input name="credid" /> <input type="submit" value="Delete" />
  </form>
</body>
</html>
