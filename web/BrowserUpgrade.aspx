<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrowserUpgrade" %>
<!DOCTYPE html>
<html>
<head><title>Browser upgrade</title></head>
<body><p>This browser is too old for the web console. Please upgrade it to a current version.</p></body>
</html>
