<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.AccountListSelectorField" %>
<asp:UpdatePanel ID="MainUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:ListBox ID="ddlAccount" runat="server" CssClass="chosen-select" OnSelectedIndexChanged="ddlAccount_SelectedIndexChanged" AutoPostBack="true" />
