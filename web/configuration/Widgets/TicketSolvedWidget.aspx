<%@ Page Language="C#" AutoEventWireup="true" Inherits="GARTATRO.WS.TicketSolvedWidgetPage" %><div class="ticketsolvedwidget"></div>
