<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.FlotChartTab" %>
<asp:Repeater ID="rptTabs" runat="server" />
<asp:Repeater ID="rptContent" runat="server" />
