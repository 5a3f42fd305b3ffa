<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrowserUpgrade" %>
<!DOCTYPE html>
<html>
<head><title>Browser upgrade</title></head>
<body><h1>Please upgrade your browser</h1><p>This browser is too old for the web console. Use a current browser.</p></body>
</html>
