<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineToggle" %>
<asp:Panel ID="MainPanel" runat="server" />
<asp:Label ID="lblOptionLabelText" runat="server" Text="Option Label Text" />
<asp:LinkButton ID="lnkChangeState" runat="server" OnClick="lnkChangeState_Click" />
