<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.RemoteAdUserSelectorField" %>
<asp:ListBox ID="ddlUsers" runat="server" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" />
<asp:Button ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_OnClick" />
