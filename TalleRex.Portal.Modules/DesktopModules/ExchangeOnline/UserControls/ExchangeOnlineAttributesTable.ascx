<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAttributesTable" %>
<asp:GridView ID="MainGrid" runat="server" />
