<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsAzureKeyVaultPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<div id="Settings" runat="server"></div>
<asp:Label ID="lblEnablePasswordManager" runat="server" Text="Enable Password Manager" />
<asp:Label ID="lblEnableCertificateManager" runat="server" Text="Enable Certificate Manager" />
<div id="rowClientId" runat="server">
<asp:Label ID="lblClientId" runat="server" Text="Client Id" />
<tr:PasswordControl ID="txtClientId" runat="server" />
</div>
<div id="rowClientSecret" runat="server">
<asp:Label ID="lblClientSecret" runat="server" Text="Client Secret" />
<tr:PasswordControl ID="txtClientSecret" runat="server" />
</div>
<div id="rowVaultBaseUrl" runat="server">
<asp:Label ID="lblVaultBaseUrl" runat="server" Text="Vault Base Url" />
<asp:TextBox ID="txtVaultBaseUrl" runat="server" />
</div>
<tr:SimpleCheckBox ID="chkEnablePasswordManager" runat="server" AutoPostBack="true" OnCheckedChanged="chkEnablePasswordManager_CheckedChanged" />
<tr:SimpleCheckBox ID="chkEnableCertificateManager" runat="server" AutoPostBack="true" OnCheckedChanged="chkEnableCertificateManager_CheckedChanged" />
