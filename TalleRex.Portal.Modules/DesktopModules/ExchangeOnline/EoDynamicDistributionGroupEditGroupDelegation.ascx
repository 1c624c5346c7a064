<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoDynamicDistributionGroupEditGroupDelegation" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoDynamicDistributionGroupEditTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/EoDynamicDistributionGroupEditTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountList" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountList.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Group delegation of {0}" />
<div id="editTabsSection" runat="server"></div>
<uc:EoDynamicDistributionGroupEditTabs ID="editTabs" runat="server" SelectedTab="eo_dynamic_distribution_lists_edit_group_delegation" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="sectionSendAsAccounts" runat="server" />
<asp:Panel ID="SendAsAccountsPanel" runat="server" />
<asp:Localize ID="locSendAsAccounts" runat="server" Text="Send As Accounts" />
<uc:ExchangeOnlineAccountList ID="sendAsAccounts" runat="server" />
<tr:CollapsiblePanel ID="sectionSendOnBehalfAccounts" runat="server" />
<asp:Panel ID="SendOnBehalfAccountsPanel" runat="server" />
<asp:Localize ID="locSendOnBehalfAccounts" runat="server" Text="Send On Behalf Accounts" />
<uc:ExchangeOnlineAccountList ID="sendOnBehalfAccounts" runat="server" />
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnUpdateAndExit" runat="server" Text="Update and Exit" OnClick="btnUpdateAndExit_Click" />
<tr:SimpleButton ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
<asp:ValidationSummary ID="ValSummary" runat="server" />
