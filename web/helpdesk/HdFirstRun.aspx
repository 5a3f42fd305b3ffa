<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/helpdesk/helpdesk.master" Inherits="helpdesk_HdFirstRun" %>
<asp:Content ContentPlaceHolderID="Main" runat="server"><h1 id="firstrun">Help desk first run</h1></asp:Content>
