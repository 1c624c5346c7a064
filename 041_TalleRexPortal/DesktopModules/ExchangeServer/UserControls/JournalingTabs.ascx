<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.JournalingTabs" %>
<asp:Repeater ID="dlTabs" runat="server" />
