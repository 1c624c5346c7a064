<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeDynamicDistributionGroupEditMailTip" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeDynamicDistributionGroupEditTabs" Src="~/DesktopModules/ExchangeServer/UserControls/ExchangeDynamicDistributionGroupEditTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mail tip of {0}" />
<div id="editTabsSection" runat="server"></div>
<uc:ExchangeDynamicDistributionGroupEditTabs ID="editTabs" runat="server" SelectedTab="dynamic_distribution_lists_edit_mailtip" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locMailtipInfo" runat="server" Text="Mailtip Info" />
<asp:Localize ID="locMailtip" runat="server" Text="Mailtip" />
<asp:TextBox ID="txtMailtip" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredMailTip" runat="server" ControlToValidate="txtMailtip" ErrorMessage="Enter the mail tip" />
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnUpdateAndExit" runat="server" Text="Update and Exit" OnClick="btnUpdateAndExit_Click" />
<tr:SimpleButton ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
<asp:ValidationSummary ID="ValSummary" runat="server" />
