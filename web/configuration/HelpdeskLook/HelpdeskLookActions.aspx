<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.HelpdeskLookActionsPage" %><asp:PlaceHolder ID="UploadView" runat="server"><!DOCTYPE html>
<html>
<head><title>Help desk logo</title></head>
<body>
  <p id="error"><%: Request["error"] %></p>
  <form id="logo" runat="server" enctype="multipart/form-data">
    <input type="hidden" name="action" value="hdlogo" />
    <asp:FileUpload ID="FileLogo" runat="server" /> <button>Upload</button>
  </form>
  <script type="text/javascript">function closeIframe(answer) { }</script>
</body>
</html></asp:PlaceHolder>
