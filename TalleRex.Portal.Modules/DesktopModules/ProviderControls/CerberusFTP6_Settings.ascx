<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ProviderControls.CerberusFTP6_Settings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblServiceUrl" runat="server" Text="Service Url" />
<asp:TextBox ID="txtServiceUrl" runat="server" />
<asp:Label ID="lblAdminLogin" runat="server" Text="Admin Login" />
<asp:TextBox ID="txtUsername" runat="server" />
<div id="rowPassword" runat="server">
<asp:Label ID="lblCurrPassword" runat="server" Text="Curr Password" />
</div>
<asp:Label ID="lblAdminPassword" runat="server" Text="Admin Password" />
<tr:PasswordControl ID="txtPassword" runat="server" />
