<%@ Application Language="C#" Inherits="GARTATRO.WS.GlobalApplication" %>
