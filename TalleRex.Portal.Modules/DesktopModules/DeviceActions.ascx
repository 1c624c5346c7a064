<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DeviceActions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="JournalingSelect" Src="~/DesktopModules/ExchangeServer/UserControls/JournalingSelect.ascx" %>
<tr:BootstrapDropDownList ID="ddlDeviceCommands" runat="server" />
<tr:SimpleButton ID="updateModal" runat="server" Visible="false" />
<tr:SimpleButton ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
<asp:UpdatePanel ID="tblActions" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Localize ID="headerServiceLevel" runat="server" />
<asp:Literal ID="litServiceLevel" runat="server" Text="Service Level" />
<tr:BootstrapKODropdownList ID="ddlServiceLevels" runat="server" />
<tr:SimpleButton ID="btnServiceLevelOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
<tr:SimpleButton ID="btnServiceLevelCancel" runat="server" Text="Cancel" OnClick="btnModalCancel_OnClick" CausesValidation="false" />
<asp:Localize ID="headerMailboxPlanLabel" runat="server" />
<asp:Literal ID="litMailboxPlan" runat="server" Text="Mailbox Plan" />
<tr:MailboxPlanSelector ID="mailboxPlanSelector" runat="server" />
<tr:SimpleButton ID="btnMailboxPlanOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
<tr:SimpleButton ID="btnMailboxPlanCancel" runat="server" Text="Cancel" OnClick="btnModalCancel_OnClick" CausesValidation="false" />
<asp:Localize ID="headerMailboxRuleLabel" runat="server" />
<asp:Literal ID="litMailboxRule" runat="server" Text="Mailbox Rule" />
<tr:BootstrapDropDownList ID="ddlRules" runat="server" />
<asp:RequiredFieldValidator ID="valRequireMailboxRule" runat="server" ControlToValidate="ddlRules" ValidationGroup="MailboxRule" ErrorMessage="Select a mailbox rule" />
<tr:SimpleButton ID="btnMailboxRuleOk" runat="server" Text="OK" OnClick="btnModalOk_Click" ValidationGroup="MailboxRule" />
<tr:SimpleButton ID="btnMailboxRuleCancel" runat="server" Text="Cancel" OnClick="btnModalCancel_OnClick" CausesValidation="false" />
<asp:Localize ID="headerLocationLabel" runat="server" />
<asp:Literal ID="litLocation" runat="server" Text="Location" />
<uc:LocationSelector ID="locationSelector" runat="server" />
<tr:SimpleButton ID="btnLocationOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
<tr:SimpleButton ID="btnLocationCancel" runat="server" Text="Cancel" OnClick="btnModalCancel_OnClick" CausesValidation="false" />
<asp:Panel ID="PasswordResetNotificationPanel" runat="server" />
<asp:Localize ID="headerPasswordResetSendBySms" runat="server" />
<asp:Literal ID="litAccountsWithoutPhone" runat="server" Text="Accounts Without Phone" />
<asp:Repeater ID="repAccountsWithoutPhone" runat="server" />
<tr:SimpleButton ID="btnPasswordResetNotificationSend" runat="server" Text="Send" />
<tr:SimpleButton ID="btnPasswordResetNotificationSendCancel" runat="server" Text="Cancel" />
<asp:Localize ID="headerJournaling" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:JournalingSelect ID="wspJournalingSelect" runat="server" />
<tr:SimpleButton ID="btnJournalingOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
<tr:SimpleButton ID="btnJournalingCancel" runat="server" Text="Cancel" OnClick="btnModalCancel_OnClick" CausesValidation="false" />
<asp:Localize ID="locConvertMailboxHeader" runat="server" Text="Convert Mailbox Header" />
<asp:Literal ID="litConvertMailbox" runat="server" Text="Convert Mailbox" />
<tr:MailboxTypeSelector ID="selMailboxType" runat="server" />
<tr:SimpleButton ID="btnConvertMailbox" runat="server" Text="Convert Mailbox" />
<tr:SimpleButton ID="btnConvertMailboxCancel" runat="server" Text="Cancel" />
<asp:Localize ID="locFolderSettingsHeader" runat="server" Text="Folder Settings Header" />
<asp:Label ID="lblFolderSettings" runat="server" Text="Folder Settings" />
<asp:TextBox ID="txtFolderSize" runat="server" />
<asp:Localize ID="locQuotaType" runat="server" Text="Quota Type" />
<asp:RadioButton ID="rbtnQuotaSoft" Text="Soft Quota" runat="server" GroupName="QuotaType" />
<asp:RadioButton ID="rbtnQuotaHard" Text="Hard Quota" runat="server" GroupName="QuotaType" Checked="true" />
<tr:SimpleButton ID="btnFolderCreate" runat="server" Text="Create Folder" />
<tr:SimpleButton ID="btnFolderCancel" runat="server" Text="Cancel" />
<asp:Panel ID="FolderResultsPanel" runat="server">
<asp:Localize ID="locFolderResultsHeader" runat="server" Text="Folder Results Header" />
<asp:GridView ID="gvFolderResults" runat="server" />
<tr:SimpleButton ID="btnFolderResultsCancel" runat="server" Text="Cancel" />
</asp:Panel>
<asp:Localize ID="headerMessage" runat="server" />
<asp:Label ID="lblNewLicense" runat="server" Text="New License" />
<tr:BootstrapDropDownList ID="ddNewLicense" runat="server" />
<tr:SimpleButton ID="btnAssign" runat="server" Text="Assign" />
<tr:SimpleButton ID="btnCancelNewLicense" runat="server" Text="Cancel" />
<asp:Panel ID="AssignResultsPanel" runat="server">
<asp:Localize ID="headerAssignResults" runat="server" />
<asp:Literal ID="litSelectedLicense" runat="server" Text="Selected License" />
<asp:GridView ID="gvAssignResults" runat="server" />
<tr:SimpleButton ID="btnCancelAssignResults" runat="server" Text="Close" />
</asp:Panel>
<asp:Localize ID="headerDisclaimers" runat="server" />
<asp:Literal ID="litDisclaimers" runat="server" Text="Disclaimers" />
<tr:BootstrapDropDownList ID="ddlDisclaimers" runat="server" />
<tr:SimpleButton ID="btnDisclaimersOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
<tr:SimpleButton ID="btnDisclaimersCancel" runat="server" Text="Cancel" OnClick="btnModalCancel_OnClick" CausesValidation="false" />
