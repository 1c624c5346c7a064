<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoDistributionGroupPermissions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoDistributionListTabs" Src="~/DesktopModules/ExchangeOnline/DistributionGroups/UserControls/EoDistributionListTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountList" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountList.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Distribution Group Permissions" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<uc:EoDistributionListTabs ID="tabs" runat="server" SelectedTab="eo_dlist_permissions" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="panelSendAsPermission" runat="server" />
<uc:ExchangeOnlineAccountList ID="SendAsPermission" runat="server" />
<asp:Panel ID="panelSendOnBehalf" runat="server" />
<uc:ExchangeOnlineAccountList ID="SendOnBehalf" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
