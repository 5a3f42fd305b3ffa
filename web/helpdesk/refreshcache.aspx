<%@ Page Language="C#" AutoEventWireup="true" Inherits="helpdesk_refreshcache" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        GARTATRO.General.CheckWebsiteAccess();
        GARTATRO.WS.HelpdeskActions.RefreshCache();
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Refresh cache</title></head>
<body></body>
</html>
