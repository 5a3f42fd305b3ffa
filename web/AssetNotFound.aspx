<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.NoViewStatePage" %>
<!DOCTYPE html>
<html>
<head><title>Asset not found</title></head>
<body><h1>Asset not found</h1><p>The asset does not exist (any more).</p></body>
</html>
