<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/helpdesk/client.master" Inherits="GARTATRO.NoViewStatePage" %>
<asp:Content ContentPlaceHolderID="Main" runat="server"><h1>Help desk</h1></asp:Content>
