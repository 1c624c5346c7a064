<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineModelFieldBox" %>
<asp:Panel ID="MainPanel" runat="server" />
<asp:Label ID="ModelLabelText" runat="server" />
<asp:TextBox ID="ModelText" runat="server" />
