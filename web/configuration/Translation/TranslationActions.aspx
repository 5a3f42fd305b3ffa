<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.TranslationActionsPage" %>
