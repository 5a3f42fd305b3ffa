<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.HdConfigActionsPage" ValidateRequest="false" %><%= Form %>
