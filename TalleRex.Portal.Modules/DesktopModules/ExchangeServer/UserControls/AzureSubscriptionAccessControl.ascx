<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.AzureSubscriptionAccessControl" %>
<asp:ListBox ID="ddlUsers" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:ListBox ID="ddlRoles" runat="server" DataTextField="Text" DataValueField="Value" />
