<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationSettingsO365Settings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexCKEditor" Src="~/DesktopModules/SkinControls/CynedexCKEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="AzureSubscriptionAccessControl" Src="~/DesktopModules/ExchangeServer/UserControls/AzureSubscriptionAccessControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="AzureDomainService" Src="~/DesktopModules/ExchangeServer/UserControls/AzureDomainService.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls.Office365" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Organization Office 365 Settings" />
<asp:Literal ID="litOrganizationName" runat="server" Text="Organization Name" />
<asp:UpdatePanel ID="upatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<div id="O365Creation" runat="server">
<asp:Localize ID="loc0365Customer" runat="server" Text="Office 365 Customer" />
<div id="divCreateNewTenant" runat="server">
<asp:RadioButton ID="rbtnCreateNew" Text="Create New" runat="server" GroupName="O365Creation" Checked="true" OnCheckedChanged="O365CreationCheckedChanged" AutoPostBack="true" />
</div>
<asp:RadioButton ID="rbtnAttachExisten" Text="Attach Existing" runat="server" GroupName="O365Creation" OnCheckedChanged="O365CreationCheckedChanged" AutoPostBack="true" />
<div id="attachTable" runat="server">
<asp:Localize ID="locO365Tenant" runat="server" Text="O365Tenant" />
<tr:BootstrapDropDownList ID="ddlFreetenants" runat="server" OnSelectedIndexChanged="ddlFreetenants_SelectedIndexChanged" AutoPostBack="true" />
<asp:RequiredFieldValidator ID="valReqFreetenants" runat="server" ControlToValidate="ddlFreetenants" ValidationGroup="o365" ErrorMessage="Select a free tenant" />
</div>
</div>
<div id="tableAdminServices" runat="server">
<asp:Localize ID="locAdminServices" runat="server" Text="Admin Services" />
<a id="anchorO365Portal" runat="server">Office 365 Portal</a>
<a id="anchorAzurePortal" runat="server">Azure Portal</a>
</div>
<tr:CollapsiblePanel ID="colO365Settings" runat="server" />
<asp:Panel ID="panelO365Settings" runat="server" />
<div id="O365SettingsTable" runat="server">
<asp:Label ID="lblO365TenantId" runat="server" Text="O365Tenant Id" />
<asp:Label ID="lblO365TenantIdValue" runat="server" Text="O365Tenant Id Value" />
<div id="divUnbindCustomerId" runat="server">
<asp:LinkButton ID="lnkUnbindCustomerId" runat="server" OnClick="lnkUnbindCustomerId_OnClick" Text="Unbind customer ID" />
</div>
<div id="RegisterApi" runat="server" visible="false">
<asp:LinkButton ID="lnkRegisterApi" runat="server" OnClick="lnkRegisterApi_OnClick" Text="Register API" />
</div>
<div id="divRegenerateApiCred" runat="server">
<asp:LinkButton ID="lnkRegenerateApiCred" runat="server" OnClick="lnkRegenerateApiCred_OnClick" Text="Regenerate API credentials" />
</div>
<asp:Label ID="lblO365PasswordSync" runat="server" Text="O365Password Sync" />
<tr:SimpleCheckBox ID="chkO365PasswordSync" runat="server" />
<asp:Label ID="lblO365ImmutableIdSync" runat="server" Text="O365Immutable Id Sync" />
<tr:SimpleCheckBox ID="chkO365ImmutableIdSync" runat="server" />
<div id="divFullQuotaSubscription" runat="server">
<asp:Label ID="lblFullQuotaSubscription" runat="server" Text="Full Quota Subscription" />
<tr:SimpleCheckBox ID="chkFullQuotaSubscription" runat="server" />
</div>
<asp:Label ID="Label1" runat="server" />
<asp:Label ID="lblO365AdminUserNameValue" runat="server" Text="O365Admin User Name Value" />
<div id="divChangeAdmin" runat="server">
<asp:LinkButton ID="lnkChangeAdmin" runat="server" OnClick="lnkChangeAdmin_OnClick" Text="Change admin" />
</div>
</div>
<div id="O365CredentialTable" runat="server"></div>
<div id="usernameRow" runat="server">
<asp:Label ID="lblUserName" runat="server" Text="User Name" />
<div id="tenantAdminsColumn" runat="server">
<asp:TextBox ID="txtUserNameAttachedAdmin" runat="server" />
<div id="divTenantAdminDomains" runat="server">
<tr:BootstrapDropDownList ID="ddlTenantAdminDomains" runat="server" />
</div>
</div>
<div id="usernameEditColumn" runat="server">
<asp:TextBox ID="txtUsername" runat="server" />
<asp:TextBox ID="txtDomainPrefix" runat="server" />
<asp:RequiredFieldValidator ID="valReqUsername" runat="server" ControlToValidate="txtUsername" ValidationGroup="o365" ErrorMessage="Enter the username" />
<asp:RequiredFieldValidator ID="valReqDomainPrefix" runat="server" ControlToValidate="txtDomainPrefix" ValidationGroup="o365" ErrorMessage="Enter the domain prefix" />
</div>
</div>
<tr:PasswordControlBlock ID="password" runat="server" />
<div id="passwordRow" runat="server"></div>
<tr:SimpleButton ID="btnSetUserPassword" runat="server" Text="Set User Password" OnClick="btnSetUserPassword_Click" />
<div id="panelSendCloudAgreement" runat="server">
<asp:Label ID="lblEmailForSendCloudAgreement" runat="server" Text="Email For Send Cloud Agreement" />
<asp:TextBox ID="txtEmailForSendCloudAgreement" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidatorEmailCloudAgreement" runat="server" ControlToValidate="txtEmailForSendCloudAgreement" ValidationGroup="CloudAgreement" ErrorMessage="Enter the e-mail address to send the cloud agreement to" />
<asp:RegularExpressionValidator ID="RegularExpressionValidatorCloudAgreement" runat="server" ControlToValidate="txtEmailForSendCloudAgreement" ValidationGroup="CloudAgreement" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid e-mail address to send the cloud agreement to" />
<tr:SimpleButton ID="btnSendCloudAgreement" runat="server" Text="Send Cloud Agreement" OnClick="btnSendCloudAgreement_OnClick" ValidationGroup="CloudAgreement" />
</div>
<div id="panelCloudAgreementAcceptance" runat="server">
<asp:Label ID="lblAcceptedBy" runat="server" Text="Accepted By" />
<asp:Label ID="lblCloudAgreementDate" runat="server" Text="Cloud Agreement Date" />
<asp:Label ID="lblCloudAgreementDisplayName" runat="server" Text="Cloud Agreement Display Name" />
<asp:Label ID="lblCloudAgreementEmail" runat="server" Text="Cloud Agreement Email" />
<asp:Label ID="lblCloudAgreementPhone" runat="server" Text="Cloud Agreement Phone" />
<asp:Label ID="lblCloudAgreementIp" runat="server" Text="Cloud Agreement Ip" />
<tr:SimpleButton ID="btnResetCloudAgreement" runat="server" Text="Reset Cloud Agreement" OnClick="btnResetCloudAgreement_OnClick" />
</div>
<div id="panelGuestsRedirectUrl" runat="server">
<asp:Label ID="lblGuestsRedirectUrl" runat="server" Text="Guests Redirect Url" />
<uc:CynedexCKEditor ID="ckGuestsRedirectPage" runat="server" />
</div>
<div id="divAdminParametersForImport" runat="server">
<asp:Label ID="lblAdminLocation" runat="server" Text="Admin Location" />
<uc:LocationSelector ID="locationSelector" runat="server" />
<div id="AdminServiceLevelRow" runat="server">
<asp:Label ID="lblAdminServiceLevel" runat="server" Text="Admin Service Level" />
<tr:ServiceLevelSelector ID="serviceLevelSelector" runat="server" />
<asp:RequiredFieldValidator ID="reqServiceLevels" runat="server" ControlToValidate="serviceLevelSelector$ddlServiceLevels" EnableClientScript="false" ErrorMessage="Select a service level" />
</div>
</div>
<div id="divChangeAdminControls" runat="server">
<tr:SimpleButton ID="btnChangeAdmin" runat="server" Text="Change Admin" OnClick="btnChangeAdmin_OnClick" />
<tr:SimpleButton ID="btnCancelChangeAdmin" runat="server" Text="Cancel" OnClick="btCancelChangeAdmin_OnClick" />
</div>
<div id="divRefreshToken" runat="server">
<asp:Label ID="lblReplyUrl" runat="server" Text="Reply Url" />
<asp:TextBox ID="txtReplyUrl" runat="server" />
<asp:Label ID="lblApiRefreshTokenTitle" runat="server" Text="API Refresh Token" />
<asp:Literal ID="litRefreshTokenIsCorrect" runat="server" Text="A refresh token is stored" />
<asp:Literal ID="litRefreshTokenIsFailed" runat="server" Text="The refresh token failed" Visible="false" />
<asp:Literal ID="litRefreshTokenNotExists" runat="server" Text="No refresh token is stored" />
<div id="divRequestRefreshToken" runat="server"></div>
<asp:LinkButton ID="lnkRequestRefreshToken" runat="server" Text="Request Refresh Token" OnClick="lnkRequestRefreshToken_OnClick" />
</div>
<tr:CollapsiblePanel ID="colAzureSubscription" runat="server" />
<asp:Panel ID="panelAzureSubscription" runat="server">
<asp:HiddenField ID="hdPartnerCompanyName" runat="server" />
<asp:Label ID="lblAzureSubscription" runat="server" Text="Azure Subscription" />
<tr:BootstrapDropDownList ID="ddlAzureSubscriptions" runat="server" OnSelectedIndexChanged="ddlAzureSubscriptions_OnSelectedIndexChanged" AutoPostBack="true" DataTextField="Text" DataValueField="Value" />
<div id="divTransitionToAzurelan" runat="server">
<div id="divTransitionToAzurelanButton" runat="server">
<tr:SimpleButton ID="btnTransitionToAzurePlan" runat="server" Text="Transition to Azure Plan" OnClick="btnTransitionToAzurePlan_OnClick" />
</div>
<div id="divTransitionToAzurelanMessage" runat="server">
<asp:Label ID="lblTransitionToAzurelanMessage" runat="server" Text="Transition To Azurelan Message" />
</div>
</div>
<div id="trSubscriptionId" runat="server">
<asp:Label ID="lblSubscriptionIdTitle" runat="server" Text="Subscription ID" />
<asp:Label ID="lblSubscriptionId" runat="server" Text="Subscription Id" />
</div>
<div id="trSubscriptionStatus" runat="server">
<asp:Label ID="lblSubscriptionStatus" runat="server" Text="Subscription Status" />
<asp:RadioButton ID="rbActive" Text="Active" runat="server" GroupName="SubscriptionState" OnCheckedChanged="rbSubscriptionState_OnCheckedChanged" AutoPostBack="true" />
<asp:RadioButton ID="rbSuspended" Text="Suspended" runat="server" GroupName="SubscriptionState" OnCheckedChanged="rbSubscriptionState_OnCheckedChanged" AutoPostBack="true" />
</div>
<div id="trSubscriptionName" runat="server">
<asp:Label ID="lblSubscriptionNameTitle" runat="server" Text="Subscription Name" />
<asp:Label ID="lblSubscriptionName" runat="server" Text="Subscription Name" />
</div>
<div id="trCreateDate" runat="server">
<asp:Label ID="lblCreateDateTitle" runat="server" Text="Create Date" />
<asp:Label ID="lblCreateDate" runat="server" Text="Create Date" />
</div>
<div id="trSuspendDate" runat="server">
<asp:Label ID="lblSuspendDateTitle" runat="server" Text="Suspend Date" />
<asp:Label ID="lblSuspendDate" runat="server" Text="Suspend Date" />
</div>
<div id="trSecurityContactEmai" runat="server">
<asp:Label ID="lblSecurityContactEmails" runat="server" Text="Security Contact Emails" />
<asp:TextBox ID="txtSecurityContactEmails" runat="server" />
<asp:RequiredFieldValidator ID="valReqEmail" runat="server" ControlToValidate="txtSecurityContactEmails" ValidationGroup="o365" ErrorMessage="Enter the security contact e-mail addresses" />
<asp:RegularExpressionValidator ID="valRegEmail" runat="server" ControlToValidate="txtSecurityContactEmails" ValidationGroup="o365" ValidationExpression="\s*\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*(\s*,\s*\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*)*\s*" ErrorMessage="Enter valid security contact e-mail addresses" />
<asp:Label ID="Label2" runat="server" />
</div>
<div id="trAzureBudget" runat="server">
<asp:Label ID="lblAzureBudget" runat="server" Text="Azure Budget" />
<asp:TextBox ID="txtAzureBudget" runat="server" />
<asp:Label ID="lblCurrency" runat="server" Text="Currency" />
</div>
<div id="trAzureBudgetExceedAlert" runat="server">
<asp:Label ID="lblAzureBudgetExceedAlert" runat="server" Text="Azure Budget Exceed Alert" />
<tr:BootstrapDropDownList ID="ddlAzureBudgetExceedAlert" runat="server"><asp:ListItem Value="1" Text="Yes" /><asp:ListItem Value="2" Text="No" /><asp:ListItem Value="3" Text="System policy" /></tr:BootstrapDropDownList>
</div>
<div id="trAzureBudgetWarningAlert" runat="server">
<asp:Label ID="lblAzureBudgetWarningAlert" runat="server" Text="Azure Budget Warning Alert" />
<tr:BootstrapDropDownList ID="ddlAzureBudgetWarningAlert" runat="server"><asp:ListItem Value="1" Text="Yes" /><asp:ListItem Value="2" Text="No" /><asp:ListItem Value="3" Text="System policy" /></tr:BootstrapDropDownList>
</div>
<div id="trUsersRoles" runat="server">
<asp:Label ID="lblUsersRoles" runat="server" Text="Users Roles" />
<uc:AzureSubscriptionAccessControl ID="azureSubscriptionAccessControl" runat="server" />
</div>
</asp:Panel>
<tr:CollapsiblePanel ID="colTransitionToAzurePlanPending" runat="server" />
<asp:Panel ID="panelTransitionToAzurePlanPending" runat="server">
<div id="divTransitionToAzurePlanPending" runat="server"></div>
<tr:SimpleButton ID="btCancelTransitionToAzurePlanPending" runat="server" Text="Cancel Transition" OnClick="btCancelTransitionToAzurePlanPending_OnClick" />
</asp:Panel>
<tr:CollapsiblePanel ID="colAzureDomainService" runat="server" />
<asp:Panel ID="panelAzureDomainService" runat="server">
<uc:AzureDomainService ID="AzureDomainServiceControl" runat="server" OnShowResultMessage="AzureDomainServiceControl_OnShowResultMessage" />
</asp:Panel>
<asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:Office365Profile ID="profileControl" runat="server" />
<tr:CollapsiblePanel ID="colNotificationSettings" runat="server" />
<asp:Panel ID="panelNotificationSettings" runat="server">
<div id="NotificationSettignsTable" runat="server"></div>
<tr:SimpleCheckBox ID="cbExcludeFromServerAdminReport" runat="server" />
<tr:SimpleCheckBox ID="cbEnableMissingNotification" runat="server" />
<tr:SimpleCheckBox ID="chEnableSendingConsumedReport" runat="server" />
<tr:SimpleCheckBox ID="chDisableBudgetNotifications" runat="server" />
<asp:Label ID="lblAddressesToNotify" runat="server" Text="Addresses To Notify" />
<asp:TextBox ID="txtAddressesToNotify" runat="server" />
<asp:RegularExpressionValidator ID="RegExprValidator" runat="server" ControlToValidate="txtAddressesToNotify" ValidationExpression="\s*\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*(\s*,\s*\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*)*\s*" ErrorMessage="Enter valid e-mail addresses to notify" />
<asp:Label ID="lblEmailValidMsg" runat="server" Text="Separate several e-mail addresses with commas" />
</asp:Panel>
<tr:CollapsiblePanel ID="colOtherSettings" runat="server" />
<asp:Panel ID="panelOtherSettings" runat="server">
<tr:SimpleCheckBox ID="cbNotDisableExchangeOnline" runat="server" />
</asp:Panel>
<tr:ItemButtonPanel ID="buttonPanel" runat="server" OnSaveClick="btnSave_Click" OnSaveExitClick="btnSaveExit_Click" />
