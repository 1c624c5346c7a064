<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineCreateMailbox" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTypeSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTypeSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="UserDetail" Src="~/DesktopModules/ExchangeServer/UserControls/UserDetail.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.RDS.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divWrapper" runat="server"></div>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Create Mailbox" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<div id="NewUserDiv" runat="server"></div>
<div id="NewUserTable" runat="server"></div>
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
<tr:PasswordControlBlock ID="password" runat="server" />
<div id="PasswordBlock" runat="server"></div>
<tr:SimpleCheckBox ID="chkPasswordNeverExpires" runat="server" />
<tr:SimpleCheckBox ID="chkUserMustChangePassword" runat="server" />
<asp:Localize ID="locMailboxType" runat="server" Text="Mailbox Type" />
<uc:ExchangeOnlineMailboxTypeSelector ID="rbMailboxType" runat="server" />
<uc:UserDetail ID="userDetail" runat="server" />
<tr:CollapsiblePanel ID="secGroups" runat="server" />
<asp:Panel ID="GroupsPanel" runat="server" />
<asp:Label ID="locGroups" runat="server" Text="Groups" />
<uc:ExchangeOnlineAccountSelector ID="groups" runat="server" />
<tr:CollapsiblePanel ID="secPersonalFolders" runat="server" />
<asp:Panel ID="PersonalFoldersPanel" runat="server">
<asp:Label ID="locPersonalFolder" runat="server" Text="Personal Folder" />
<asp:RadioButton ID="rbtnNoFolder" Text="No Folder" runat="server" GroupName="PersonalFolder" Checked="true" />
<asp:RadioButton ID="rbtnCreateNewFolder" Text="Create New Folder" runat="server" GroupName="PersonalFolder" />
<asp:RadioButton ID="rbtnUseExistingFolder" Text="Use Existing Folder" runat="server" GroupName="PersonalFolder" />
<asp:Panel ID="panelCreateNewPersonalFolder" runat="server" />
<asp:Label ID="locCreateFolderSize" runat="server" Text="Create Folder Size" />
<asp:TextBox ID="txtCreateFolderSize" runat="server" />
<asp:RequiredFieldValidator ID="valRequireCreateFolderSize" runat="server" ControlToValidate="txtCreateFolderSize" ValidationGroup="PersonalFolder" ErrorMessage="Enter the folder size" />
<asp:RangeValidator ID="valRangeCreateFolderSize" runat="server" ControlToValidate="txtCreateFolderSize" ValidationGroup="PersonalFolder" MinimumValue="0" MaximumValue="2147483647" Type="Double" ErrorMessage="Folder size must be a number of 0 or more" />
<asp:Label ID="locCreateDriveLetter" runat="server" Text="Create Drive Letter" />
<tr:DriveLetterSelector ID="createDriveLetter" runat="server" />
<asp:Label ID="locCreateQuotaType" runat="server" Text="Create Quota Type" />
<asp:RadioButton ID="rbtnCreateQuotaSoft" Text="Soft Quota" runat="server" GroupName="CreateQuotaType" />
<asp:RadioButton ID="rbtnCreateQuotaHard" Text="Hard Quota" runat="server" GroupName="CreateQuotaType" Checked="true" />
<asp:Panel ID="panelUseExistingPersonalFolder" runat="server" />
<asp:Label ID="locSharedFolder" runat="server" Text="Shared Folder" />
<tr:BootstrapDropDownList ID="ddlSharedFolders" runat="server" />
</asp:Panel>
<tr:CollapsiblePanel ID="secRdsCollections" runat="server" />
<asp:Panel ID="RdsCollectionsPanel" runat="server">
<asp:Label ID="locRdsCollections" runat="server" Text="Rds Collections" />
<tr:RDSCollectionSelectorField ID="rdsCollections" runat="server" />
</asp:Panel>
<tr:CollapsiblePanel ID="secEmailSecurity" runat="server" />
<asp:Panel ID="EmailSecurityPanel" runat="server">
<tr:SimpleCheckBox ID="cbEnableEmailSecurity" runat="server" />
<tr:SimpleCheckBox ID="cbEnableDailyJournalEmail" runat="server" OnCheckedChanged="cbEnableDailyJournalEmail_CheckedChanged" AutoPostBack="true" />
<div id="rowEmailProtectionReportFrequency" runat="server">
<asp:Label ID="locEmailProtectionReportFrequency" runat="server" Text="Email Protection Report Frequency" />
<tr:BootstrapDropDownList ID="ddlEmailProtectionReportFrequency" runat="server" />
</div>
</asp:Panel>
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
