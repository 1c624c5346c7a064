<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.AzureSubscriptionAccessControl" %>
<asp:ListBox ID="ddlUsers" runat="server" />
<asp:ListBox ID="ddlRoles" runat="server" />
