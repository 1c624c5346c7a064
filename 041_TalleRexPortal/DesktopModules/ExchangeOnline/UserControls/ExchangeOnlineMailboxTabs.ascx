<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxTabs" %>
<asp:Repeater ID="dlTabs" runat="server" />
