<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.EoDynamicDistributionGroupEditTabs" %>
<asp:Repeater ID="dlTabs" runat="server" />
