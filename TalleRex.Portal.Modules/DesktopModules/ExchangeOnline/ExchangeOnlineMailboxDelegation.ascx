<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailboxDelegation" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountList" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountList.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountsListWithPermissions" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountsListWithPermissions.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox Delegation" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<asp:Image ID="imgVipUser" runat="server" />
<asp:Label ID="litServiceLevel" runat="server" Text="Service Level" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" SelectedTab="eo_mailbox_edit_delegation" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:CollapsiblePanel ID="secSendAs" runat="server" />
<asp:Panel ID="panelSendAsPermission" runat="server" />
<uc:ExchangeOnlineAccountList ID="SendAsPermission" runat="server" />
<tr:CollapsiblePanel ID="secSendOnBehalf" runat="server" />
<asp:Panel ID="panelSendOnBehalf" runat="server" />
<uc:ExchangeOnlineAccountList ID="SendOnBehalf" runat="server" />
<tr:CollapsiblePanel ID="secFullAccess" runat="server" />
<asp:Panel ID="panelFullAccess" runat="server" />
<uc:ExchangeOnlineAccountList ID="FullAccess" runat="server" />
<tr:CollapsiblePanel ID="secCalendarAccess" runat="server" />
<asp:Panel ID="panelCalendarAccess" runat="server" />
<uc:ExchangeOnlineAccountsListWithPermissions ID="CalendarAccess" runat="server" />
<tr:CollapsiblePanel ID="secContactsAccess" runat="server" />
<asp:Panel ID="panelContactsAccess" runat="server" />
<uc:ExchangeOnlineAccountsListWithPermissions ID="ContactsAccess" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
