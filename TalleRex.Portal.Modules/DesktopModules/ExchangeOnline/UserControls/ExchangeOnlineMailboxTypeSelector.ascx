<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxTypeSelector" %>
<asp:RadioButtonList ID="rbMailboxType" runat="server" />
