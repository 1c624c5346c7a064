<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountSelector" %>
<asp:UpdatePanel ID="MainUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:ListBox ID="ddlAccount" runat="server" OnSelectedIndexChanged="ddlAccount_SelectedIndexChanged" AutoPostBack="true" />
<asp:RequiredFieldValidator ID="reqValidator" runat="server" ControlToValidate="ddlAccount" Enabled="false" ErrorMessage="Select an account" />
