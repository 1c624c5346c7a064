<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ProviderControls.MicrosoftOnlineServices_Settings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="wspMessageBox" runat="server" />
<asp:UpdatePanel ID="updatePanelSettings" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="panelObsoleteSettings" runat="server">
<asp:Localize ID="locO365CustomerId" runat="server" Text="O365Customer Id" />
<asp:TextBox ID="txtApiBaseUrl" runat="server" />
<asp:RequiredFieldValidator ID="valReqO365CustomerId" runat="server" ControlToValidate="txtApiBaseUrl" ErrorMessage="Enter the API base URL" />
<asp:Localize ID="locResourceUrl" runat="server" Text="Resource Url" />
<asp:TextBox ID="txtResourceUrl" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtResourceUrl" ErrorMessage="Enter the resource URL" />
<asp:Localize ID="locCommunicationUrl" runat="server" Text="Communication Url" />
<asp:TextBox ID="txtCommunicationUrl" runat="server" />
<asp:RequiredFieldValidator ID="CommunicationValidator" runat="server" ControlToValidate="txtCommunicationUrl" ErrorMessage="Enter the communication URL" />
<asp:Localize ID="locMicrosoftLoginUrl" runat="server" Text="Microsoft Login Url" />
<asp:TextBox ID="txtMicrosoftLoginUrl" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtMicrosoftLoginUrl" ErrorMessage="Enter the Microsoft login URL" />
<asp:Localize ID="locDefaultDomain" runat="server" Text="Default Domain" />
<asp:TextBox ID="txtDefaultDomain" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtDefaultDomain" ErrorMessage="Enter the default domain" />
<asp:Localize ID="locClientId" runat="server" Text="Client Id" />
<asp:TextBox ID="txtClientId" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtClientId" ErrorMessage="Enter the client ID" />
<asp:Localize ID="locClientSecret" runat="server" Text="Client Secret" />
<asp:TextBox ID="txtClientSecret" runat="server" />
<asp:RequiredFieldValidator ID="reqClientSecret" runat="server" ControlToValidate="txtClientSecret" ErrorMessage="Enter the client secret" />
<tr:SimpleCheckBox ID="chkClientSecretUseExisting" OnCheckedChanged="chkClientSecretUseExisting_OnCheckedChanged" AutoPostBack="true" runat="server" />
<asp:Localize ID="locClientIdNative" runat="server" Text="Client Id Native" />
<asp:TextBox ID="txtClientIdNative" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="txtClientIdNative" ErrorMessage="Enter the native client ID" />
<asp:Localize ID="locAccountId" runat="server" Text="Account Id" />
<asp:TextBox ID="txtAccountId" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="txtAccountId" ErrorMessage="Enter the account ID" />
<asp:Localize ID="locPartnerUsername" runat="server" Text="Partner Username" />
<asp:TextBox ID="txtPartnerUsername" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txtPartnerUsername" ErrorMessage="Enter the partner username" />
<asp:Localize ID="locPartnerPassword" runat="server" Text="Partner Password" />
<tr:PasswordControl ID="txtPartnerPassword" runat="server" />
<asp:RequiredFieldValidator ID="reqPartnerPassword" runat="server" ControlToValidate="txtPartnerPassword$txtPassword" ErrorMessage="Enter the partner password" />
<tr:SimpleCheckBox ID="chkPartnerPasswordUseExisting" OnCheckedChanged="chkPartnerPasswordUseExisting_OnCheckedChanged" AutoPostBack="true" runat="server" />
<asp:Localize ID="locPasswordExpirationTime" runat="server" Text="Password Expiration Time" />
<asp:Label ID="lblPasswordExpirationTime" runat="server" Text="Password Expiration Time" />
<asp:Localize ID="locRegisterResellerClient" runat="server" Text="Register Reseller Client" />
<tr:SimpleCheckBox ID="chkUseExistingResellerClient" runat="server" />
<asp:Label ID="locAzureCurrency" runat="server" Text="Azure Currency" />
<asp:TextBox ID="txtAzureCurrency" runat="server" />
<asp:Label ID="locAzureRegion" runat="server" Text="Azure Region" />
<asp:TextBox ID="txtAzureRegion" runat="server" />
</asp:Panel>
<asp:Panel ID="pnlTestSettings" runat="server" />
<tr:SimpleButton ID="btnTestSettings" runat="server" Text="Test Settings" />
<asp:Localize ID="locPolicySettingRequired" runat="server" Text="Policy Setting Required" />
<asp:LinkButton ID="lnkGoToPolicy" OnClick="lnkGoToPolicy_OnClick" runat="server" Text="Go to Azure policy" />
