<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationSettingsGeneralSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Organization General Settings" />
<asp:Literal ID="litOrganizationName" runat="server" Text="Organization Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="colGeneralSettings" runat="server" />
<asp:Panel ID="panelGeneralSettings" runat="server" />
<div id="GenerralSettignsTable" runat="server"></div>
<asp:Label ID="lblOrganizationLogoUrl" runat="server" Text="Organization Logo Url" />
<asp:TextBox ID="txtOrganizationLogoUrl" runat="server" />
<tr:SimpleCheckBox ID="chbAllowUsersEmails" runat="server" />
<asp:Label ID="lblMaxAgeOfArchives" runat="server" Text="Max Age Of Archives" />
<asp:TextBox ID="txtMaxAgeOfArchives" runat="server" />
<asp:RegularExpressionValidator ID="valMaxAgeOfArchives" runat="server" ControlToValidate="txtMaxAgeOfArchives" ValidationExpression="\d+" ErrorMessage="Enter a valid maximum age of archives" />
<asp:UpdatePanel ID="updPanelSettings" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleCheckBox ID="chbRequireManager" runat="server" OnCheckedChanged="chb_CheckedChanged" AutoPostBack="true" />
<div id="panNotifyMissingManager" runat="server">
<tr:SimpleCheckBox ID="chbNotifyMissingManager" runat="server" OnCheckedChanged="chb_CheckedChanged" AutoPostBack="true" />
<div id="panNotifyMissingManagerEmail" runat="server">
<asp:Label ID="lblNotifyMissingManagerEmail" runat="server" Text="Notify Missing Manager Email" />
<asp:TextBox ID="txtNotifyMissingManagerEmail" runat="server" />
</div>
</div>
<tr:SimpleCheckBox ID="cbEnableNotification" runat="server" />
<div id="panEnableInactiveUsersEmail" runat="server">
<asp:Label ID="lblAddressesToNotify" runat="server" Text="Addresses To Notify" />
<asp:TextBox ID="txtEnableInactiveUsersEmail" runat="server" />
</div>
<tr:SimpleCheckBox ID="chbNotifyInvalidFileNames" runat="server" />
<div id="panNotifyInvalidFileNamesEmail" runat="server">
<asp:Label ID="lblNotifyInvalidFileNamesEmail" runat="server" Text="Notify Invalid File Names Email" />
<asp:TextBox ID="txtNotifyInvalidFileNamesEmail" runat="server" />
</div>
<tr:SimpleCheckBox ID="chbEnablePasswordChangesPendingNotifications" runat="server" />
<div id="panEnablePasswordChangesPendingNotifications" runat="server">
<asp:Label ID="lblEnablePasswordChangesPendingNotificationsEmail" runat="server" Text="Enable Password Changes Pending Notifications Email" />
<asp:TextBox ID="txtPasswordChangesEmail" runat="server" />
</div>
<tr:SimpleCheckBox ID="chkScreenConnectAllowed" runat="server" />
<div id="divRequireAllUsersEnableMFA" runat="server">
<tr:SimpleCheckBox ID="chkRequireAllUsersEnableMFA" runat="server" />
</div>
<tr:CollapsiblePanel ID="colADSyncSettings" runat="server" />
<asp:Panel ID="panelADSyncSettings" runat="server" />
<asp:Label ID="Label1" runat="server" />
<tr:BootstrapDropDownList ID="ddlDirections" runat="server" />
<tr:CollapsiblePanel ID="colEmailProtectionReportSettings" runat="server" />
<asp:Panel ID="panelEmailProtectionReportSettings" runat="server">
<asp:Label ID="lblEmailProtectionReportFrequency" runat="server" Text="Email Protection Report Frequency" />
<tr:BootstrapDropDownList ID="ddlEmailProtectionReportFrequency" runat="server"><asp:ListItem Value="Disabled" Text="Disabled" /><asp:ListItem Value="Daily" Text="Daily" /><asp:ListItem Value="Weekly" Text="Weekly" /></tr:BootstrapDropDownList>
</asp:Panel>
<tr:CollapsiblePanel ID="colUltimateSyncSettings" runat="server" />
<asp:Panel ID="panelUltimateSyncSettings" runat="server" />
<tr:SimpleCheckBox ID="chkUltimateSyncEnabled" OnCheckedChanged="chkUltimateSyncEnabled_OnCheckedChanged" AutoPostBack="true" runat="server" />
<div id="divUltimateSyncParameters" runat="server">
<div id="Div1" runat="server"></div>
<asp:Label ID="lblUltimateApiKey" runat="server" Text="Ultimate Api Key" />
<asp:TextBox ID="txtUltimateApiKey" runat="server" />
<tr:SimpleCheckBox ID="chkSyncAlternateEmail" runat="server" />
<tr:SimpleCheckBox ID="chkSyncWorkPhone" runat="server" />
<tr:SimpleCheckBox ID="chkSyncMobilePhone" runat="server" />
<tr:SimpleCheckBox ID="chkSyncHireDate" runat="server" />
<tr:SimpleCheckBox ID="chkSyncBirthDate" runat="server" />
<tr:SimpleCheckBox ID="chkSyncManager" runat="server" />
</div>
<tr:ItemButtonPanel ID="buttonPanel" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
