<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.EoContactsTabs" %>
<asp:Repeater ID="dlTabs" runat="server" />
