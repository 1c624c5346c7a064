<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.AuthorizePolicyEditor" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="AzureAuthorizePropertiesPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTenantId" runat="server" Text="Tenant Id" />
<asp:TextBox ID="txtTenantId" runat="server" />
<asp:RequiredFieldValidator ID="reqAppClientId" runat="server" ControlToValidate="txtAppClientId" ErrorMessage="Enter the app client ID" />
<asp:Label ID="lblAppClientId" runat="server" Text="App Client Id" />
<asp:TextBox ID="txtAppClientId" runat="server" />
<asp:RequiredFieldValidator ID="reqTenantId" runat="server" ControlToValidate="txtTenantId" ErrorMessage="Enter the tenant ID" />
<asp:Label ID="lblApplicationClientSecret" runat="server" Text="Application Client Secret" />
<asp:TextBox ID="txtAppClientSecret" runat="server" />
<asp:RequiredFieldValidator ID="reqAppClientSecret" runat="server" ControlToValidate="txtAppClientSecret" ErrorMessage="Enter the app client secret" />
<tr:SimpleCheckBox ID="chkAppClientSecretUseExisting" OnCheckedChanged="chkAppClientSecretUseExisting_OnCheckedChanged" AutoPostBack="true" runat="server" />
<asp:Label ID="lblApplicationDisplayName" runat="server" Text="Application Display Name" />
<asp:TextBox ID="txtApplicationDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtApplicationDisplayName" ErrorMessage="Enter the application display name" />
<asp:Label ID="lblReplyUrl" runat="server" Text="Reply Url" />
<asp:TextBox ID="txtReplyUrl" runat="server" />
<asp:Label ID="lblPartnerCenterApiRefreshTokenTitle" runat="server" Text="Partner Center API Refresh Token" />
<asp:TextBox ID="txtPartnerCenterApiRefreshToken" runat="server" />
<asp:Literal ID="litRefreshTokenIsCorrect" runat="server" Text="Refresh Token Is Correct" />
<asp:Literal ID="litRefreshTokenIsFailed" runat="server" Text="Refresh Token Is Failed" />
<asp:Literal ID="litRefreshTokenNotExists" runat="server" Text="Refresh Token Not Exists" />
<div id="divRequestPartnerCenterRefreshToken" runat="server">
<asp:LinkButton ID="lnkRequestPartnerCenterRefreshToken" OnClick="lnkRequestPartnerCenterRefreshToken_OnClick" runat="server" Text="Request Partner Center refresh token" />
</div>
<div id="divUseRefreshToken" runat="server">
<asp:Label ID="lblUseRefreshToken" runat="server" Text="Use Refresh Token" />
<tr:SimpleCheckBox ID="chkUseRefreshToken" runat="server" />
</div>
