<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.RemoteAdUserSelectorField" %>
<asp:ListBox ID="ddlUsers" runat="server" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" />
<asp:Button ID="btnApply" runat="server" OnClick="btnApply_OnClick" />
