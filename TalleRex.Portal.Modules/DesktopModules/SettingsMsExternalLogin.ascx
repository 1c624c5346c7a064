<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsMsExternalLogin" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblMsAccountLoginEnabled" runat="server" Text="Ms Account Login Enabled" />
<tr:SimpleCheckBox ID="chkMsAccountLoginEnabled" OnCheckedChanged="chkMsAccountLoginEnabled_OnCheckedChanged" AutoPostBack="true" runat="server" />
<div id="rowMsAccountLoginClientId" runat="server">
<asp:Label ID="lblMsAccountLoginClientId" runat="server" Text="Ms Account Login Client Id" />
<asp:TextBox ID="txtMsAccountLoginClientId" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredMsAccountLoginClientId" runat="server" ControlToValidate="txtMsAccountLoginClientId" ErrorMessage="Enter the Microsoft account client ID" />
</div>
<div id="rowMsAccountLoginPortalRedirectUri" runat="server">
<asp:Label ID="lblMsAccountLoginRedirectUri" runat="server" Text="Ms Account Login Redirect Uri" />
<asp:TextBox ID="txtMsAccountLoginRedirectUri" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredMsAccountLoginRedirectUri" runat="server" ControlToValidate="txtMsAccountLoginRedirectUri" ErrorMessage="Enter the Microsoft account redirect URI" />
</div>
<div id="rowMsAccountLoginClientSecret" runat="server">
<asp:Label ID="lblMsAccountLoginClientSecret" runat="server" Text="Ms Account Login Client Secret" />
<tr:PasswordControl ID="txtMsAccountLoginClientSecret" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredMsAccountLoginClientSecret" runat="server" ControlToValidate="txtMsAccountLoginClientSecret$txtPassword" ErrorMessage="Enter the Microsoft account client secret" />
</div>
