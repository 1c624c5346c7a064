<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeDynamicDistributionGroupEditEmailOptions" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeDynamicDistributionGroupEditTabs" Src="~/DesktopModules/ExchangeServer/UserControls/ExchangeDynamicDistributionGroupEditTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeEmailAddressesList" Src="~/DesktopModules/ExchangeServer/UserControls/ExchangeEmailAddressesList.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Email options of {0}" />
<div id="editTabsSection" runat="server"></div>
<uc:ExchangeDynamicDistributionGroupEditTabs ID="editTabs" runat="server" SelectedTab="dynamic_distribution_lists_edit_email_options" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:ExchangeEmailAddressesList ID="exchangeAddresses" runat="server" />
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnUpdateAndExit" runat="server" Text="Update and Exit" OnClick="btnUpdateAndExit_Click" />
<tr:SimpleButton ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
<asp:ValidationSummary ID="ValSummary" runat="server" />
