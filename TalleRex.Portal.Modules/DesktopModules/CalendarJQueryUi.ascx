<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.CalendarJQueryUi" %>
<asp:TextBox ID="txtDate" runat="server" />
