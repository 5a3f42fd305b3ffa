<%@ Page Language="C#" AutoEventWireup="true" Inherits="helpdesk_refreshcache" %>
<!DOCTYPE html>
<html>
<head><title>Refresh cache</title></head>
<body><p id="application"><%= ApplicationInstance.GetType().FullName %></p></body>
</html>
