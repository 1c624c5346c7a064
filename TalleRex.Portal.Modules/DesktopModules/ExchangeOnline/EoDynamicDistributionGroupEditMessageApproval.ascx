<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoDynamicDistributionGroupEditMessageApproval" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoDynamicDistributionGroupEditTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/EoDynamicDistributionGroupEditTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountList" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountList.ascx" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Message approval of {0}" />
<div id="editTabsSection" runat="server"></div>
<uc:EoDynamicDistributionGroupEditTabs ID="editTabs" runat="server" SelectedTab="eo_dynamic_distribution_lists_edit_message_approval" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:CollapsiblePanel ID="sectionModerationEnabled" runat="server" />
<asp:Panel ID="ModerationEnabledPanel" runat="server" />
<asp:Localize ID="locModerationInfo" runat="server" Text="Moderation Info" />
<tr:SimpleCheckBox ID="scbModerationEnabled" runat="server" OnCheckedChanged="scbModerationEnabled_CheckedChanged" AutoPostBack="true" />
<div id="moderationBlock" runat="server"></div>
<tr:CollapsiblePanel ID="sectionGroupModerators" runat="server" />
<asp:Panel ID="GroupModeratorsPanel" runat="server" />
<asp:Localize ID="locGroupModerators" runat="server" Text="Group Moderators" />
<uc:ExchangeOnlineAccountList ID="groupModeratorsAccounts" runat="server" />
<tr:CollapsiblePanel ID="sectionSendersWithoutApproval" runat="server" />
<asp:Panel ID="SendersWithoutApprovalPanel" runat="server" />
<asp:Localize ID="locSendersWithoutApproval" runat="server" Text="Senders Without Approval" />
<uc:ExchangeOnlineAccountList ID="sendersAccountsWithoutApproval" runat="server" />
<tr:CollapsiblePanel ID="sectionModerationNotifications" runat="server" />
<asp:Panel ID="ModerationNotificationsPanel" runat="server" />
<asp:RadioButton ID="rbModerationNotificationsAlways" Text="Notify All Senders" runat="server" GroupName="ModerationNotifications" />
<asp:RadioButton ID="rbModerationNotificationsInternal" Text="Notify Senders In My Organization" runat="server" GroupName="ModerationNotifications" />
<asp:RadioButton ID="rbModerationNotificationsNever" Text="Notify No One" runat="server" GroupName="ModerationNotifications" Checked="true" />
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnUpdateAndExit" runat="server" Text="Update and Exit" OnClick="btnUpdateAndExit_Click" />
<tr:SimpleButton ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
<asp:ValidationSummary ID="ValSummary" runat="server" />
