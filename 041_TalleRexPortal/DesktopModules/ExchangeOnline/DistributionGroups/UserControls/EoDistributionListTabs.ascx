<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls.EoDistributionListTabs" %>
<asp:Repeater ID="dlTabs" runat="server" />
