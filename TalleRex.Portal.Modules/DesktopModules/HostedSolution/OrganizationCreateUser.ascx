<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.HostedSolution.OrganizationCreateUser" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JournalingSelect" Src="~/DesktopModules/ExchangeServer/UserControls/JournalingSelect.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.Lync.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="UserDetail" Src="~/DesktopModules/ExchangeServer/UserControls/UserDetail.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.RDS.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="GroupListSelectorField" Src="~/DesktopModules/ExchangeServer/UserControls/GroupListSelectorField.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<div id="divWrapper" runat="server"></div>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Create User" />
<asp:UpdatePanel ID="CreateUserUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locFirstName" runat="server" Text="First Name" />
<asp:TextBox ID="txtFirstName" runat="server" />
<asp:Localize ID="locInitials" runat="server" Text="Initials" />
<asp:TextBox ID="txtInitials" runat="server" />
<asp:Localize ID="locLastName" runat="server" Text="Last Name" />
<asp:TextBox ID="txtLastName" runat="server" />
<asp:Localize ID="locDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireDisplayName" runat="server" ControlToValidate="txtDisplayName" ErrorMessage="Enter the display name" />
<asp:Localize ID="locSubscriberNumber" runat="server" Text="Subscriber Number" />
<asp:TextBox ID="txtSubscriberNumber" runat="server" />
<asp:RequiredFieldValidator ID="valRequireSubscriberNumber" runat="server" ControlToValidate="txtSubscriberNumber" ErrorMessage="Enter the subscriber number" />
<asp:Localize ID="locAccount" runat="server" Text="Account" />
<tr:EmailAddress ID="email" runat="server" />
<asp:Localize ID="locAlternateEmail" runat="server" Text="Alternate Email" />
<asp:TextBox ID="txtAlternateEmail" runat="server" />
<asp:RegularExpressionValidator ID="valRequireCorrectEmail" runat="server" ControlToValidate="txtAlternateEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid alternate e-mail address" />
<tr:SendToControl ID="sendToControl" runat="server" />
<div id="PasswordBlock" runat="server"></div>
<tr:PasswordControlBlock ID="password" runat="server" />
<tr:SimpleCheckBox ID="chkPasswordNeverExpires" runat="server" />
<tr:SimpleCheckBox ID="chkUserMustChangePassword" runat="server" />
<div id="rowExcludeFromUsersWithoutManagerReport" runat="server">
<tr:SimpleCheckBox ID="chkExcludeFromUsersWithoutManagerReport" runat="server" />
</div>
<div id="rowTwoFactorProvider" runat="server"></div>
<asp:Label ID="lblTwoFactorProvider" runat="server" Text="Two Factor Provider" />
<tr:BootstrapDropDownList ID="ddlTwoFactorProvider" runat="server" />
<tr:SimpleCheckBox ID="chkO365User" runat="server" OnCheckedChanged="chkO365User_CheckedChanged" AutoPostBack="true" />
<div id="o365LicenseRow" runat="server">
<asp:Label ID="lblLicense" runat="server" Text="License" />
<tr:BootstrapDropDownList ID="ddlLicenses" OnSelectedIndexChanged="ddlLicenses_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
</div>
<div id="rowScreenConnectAllowed" runat="server">
<tr:SimpleCheckBox ID="chkScreenConnectAllowed" runat="server" />
</div>
<tr:CollapsiblePanel ID="secExchange" runat="server" />
<asp:Panel ID="ExchangePanel" runat="server" />
<tr:SimpleCheckBox ID="chkMailboxUser" runat="server" OnCheckedChanged="chkMailboxUser_CheckedChanged" AutoPostBack="true" />
<div id="MailboxPlanRow" runat="server">
<asp:Localize ID="locMailboxplanName" runat="server" Text="Mailboxplan Name" />
<tr:MailboxPlanSelector ID="mailboxPlanSelector" runat="server" OnChanged="mailboxPlanSelector_Change" />
</div>
<div id="RetentionPolicyMailboxRow" runat="server">
<asp:Localize ID="locRetentionPolicyName" runat="server" Text="Retention Policy Name" />
<tr:MailboxPlanSelector ID="archivingMailboxPlanSelector" runat="server" />
</div>
<div id="EmailSignatureRow" runat="server">
<asp:Localize ID="locEmailSignature" runat="server" Text="Email Signature" />
<tr:BootstrapDropDownList ID="ddlEmailSignature" runat="server" />
</div>
<div id="ArchivingMailboxRow" runat="server">
<tr:SimpleCheckBox ID="chkEnableArchiving" runat="server" />
</div>
<div id="JournalingMailboxRow" runat="server">
<uc:JournalingSelect ID="wspJournalingSelect" runat="server" />
</div>
<div id="emailSecurityRow" runat="server">
<tr:SimpleCheckBox ID="cbEnableEmailSecurity" runat="server" />
<tr:SimpleCheckBox ID="cbEnableDailyJournalEmail" runat="server" OnCheckedChanged="cbEnableDailyJournalEmail_CheckedChanged" AutoPostBack="true" />
<div id="rowEmailProtectionReportFrequency" runat="server">
<asp:Label ID="locEmailProtectionReportFrequency" runat="server" Text="Email Protection Report Frequency" />
<tr:BootstrapDropDownList ID="ddlEmailProtectionReportFrequency" runat="server" />
</div>
</div>
<tr:CollapsiblePanel ID="secSkype" runat="server" />
<asp:Panel ID="SkypePanel" runat="server" />
<tr:SimpleCheckBox ID="chkSkypeFBUser" runat="server" OnCheckedChanged="chkSkypeFBUser_CheckedChanged" AutoPostBack="true" />
<div id="LyncPlanRow" runat="server">
<asp:Localize ID="locPlanName" runat="server" Text="Plan Name" />
<tr:LyncUserPlanSelector ID="LyncPlanSelector" runat="server" />
</div>
<uc:UserDetail ID="userDetail" runat="server" />
<tr:CollapsiblePanel ID="secGroups" runat="server" />
<asp:Panel ID="GroupsPanel" runat="server" />
<asp:Label ID="locGroups" runat="server" Text="Groups" />
<uc:GroupListSelectorField ID="groups" runat="server" />
<asp:Localize ID="locDistributionListsNote" runat="server" Text="Distribution Lists Note" />
<tr:CollapsiblePanel ID="secPersonalFolders" runat="server" />
<asp:Panel ID="PersonalFoldersPanel" runat="server">
<asp:Label ID="locPersonalFolder" runat="server" Text="Personal Folder" />
<asp:RadioButton ID="rbtnNoFolder" Text="No Folder" runat="server" GroupName="PersonalFolder" Checked="true" AutoPostBack="true" />
<asp:RadioButton ID="rbtnCreateNewFolder" Text="Create New Folder" runat="server" GroupName="PersonalFolder" AutoPostBack="true" />
<asp:Panel ID="panelCreateNewPersonalFolder" runat="server" />
<asp:Label ID="locCreateFolderSize" runat="server" Text="Create Folder Size" />
<asp:TextBox ID="txtCreateFolderSize" runat="server" />
<asp:RequiredFieldValidator ID="valRequireCreateFolderSize" runat="server" ControlToValidate="txtCreateFolderSize" ErrorMessage="Enter the folder size" />
<asp:RangeValidator ID="valRangeCreateFolderSize" runat="server" ControlToValidate="txtCreateFolderSize" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Folder size must be a whole number of 0 or more" />
<asp:Label ID="locCreateDriveLetter" runat="server" Text="Create Drive Letter" />
<tr:DriveLetterSelector ID="createDriveLetter" runat="server" />
<asp:Label ID="locCreateQuotaType" runat="server" Text="Create Quota Type" />
<asp:RadioButton ID="rbtnCreateQuotaSoft" Text="Soft Quota" runat="server" GroupName="CreateQuotaType" />
<asp:RadioButton ID="rbtnCreateQuotaHard" Text="Hard Quota" runat="server" GroupName="CreateQuotaType" Checked="true" />
</asp:Panel>
<tr:CollapsiblePanel ID="secRdsCollections" runat="server" />
<asp:Panel ID="RdsCollectionsPanel" runat="server">
<asp:Label ID="locRdsCollections" runat="server" Text="Rds Collections" />
<tr:RDSCollectionSelectorField ID="rdsCollections" runat="server" />
</asp:Panel>
<tr:CollapsiblePanel ID="secSetupLetters" runat="server" />
<asp:Panel ID="SetupLettersPanel" runat="server" />
<tr:SimpleCheckBox ID="chkSendWelcomeUserLetter" runat="server" />
<tr:EmailControl ID="sendWelcomeUserEmail" runat="server" />
<div id="sendEmailSetupInstructionsPanel" runat="server">
<tr:SimpleCheckBox ID="chkSendEmailSetupInstrustions" runat="server" />
<tr:EmailControl ID="sendEmailSetupInstructions" runat="server" />
</div>
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
