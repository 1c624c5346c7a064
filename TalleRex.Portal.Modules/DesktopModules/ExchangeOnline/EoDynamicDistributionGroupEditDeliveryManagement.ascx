<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoDynamicDistributionGroupEditDeliveryManagement" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoDynamicDistributionGroupEditTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/EoDynamicDistributionGroupEditTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountList" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountList.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Delivery management of {0}" />
<div id="editTabsSection" runat="server"></div>
<uc:EoDynamicDistributionGroupEditTabs ID="editTabs" runat="server" SelectedTab="eo_dynamic_distribution_lists_edit_delivery_management" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="sectionSenders" runat="server" />
<asp:Panel ID="SendersPanel" runat="server" />
<asp:Localize ID="locOrgInfo" runat="server" Text="Org Info" />
<asp:RadioButton ID="rbOrgTypeInside" Text="Only Senders Inside My Organization" runat="server" GroupName="OrgType" />
<asp:RadioButton ID="rbOrgTypeInsideOutside" Text="Senders Inside And Outside My Organization" runat="server" GroupName="OrgType" />
<tr:CollapsiblePanel ID="sectionAcceptMessagesFrom" runat="server" />
<asp:Panel ID="AcceptMessagesFromPanel" runat="server" />
<asp:Localize ID="locAcceptInfo" runat="server" Text="Accept Info" />
<uc:ExchangeOnlineAccountList ID="acceptAccounts" runat="server" />
<tr:CollapsiblePanel ID="sectionRejectMessagesFrom" runat="server" />
<asp:Panel ID="RejectMessagesFromPanel" runat="server" />
<asp:Localize ID="locRejectInfo" runat="server" Text="Reject Info" />
<uc:ExchangeOnlineAccountList ID="rejectAccounts" runat="server" />
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnUpdateAndExit" runat="server" Text="Update and Exit" OnClick="btnUpdateAndExit_Click" />
<tr:SimpleButton ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
<asp:ValidationSummary ID="ValSummary" runat="server" />
