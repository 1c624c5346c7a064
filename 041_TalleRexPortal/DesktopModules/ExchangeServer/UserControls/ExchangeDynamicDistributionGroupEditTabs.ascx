<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.ExchangeDynamicDistributionGroupEditTabs" %>
<asp:Repeater ID="dlTabs" runat="server" />
