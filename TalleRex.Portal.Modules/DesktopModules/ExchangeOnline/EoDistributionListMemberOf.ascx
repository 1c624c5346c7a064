<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoDistributionListMemberOf" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoDistributionListTabs" Src="~/DesktopModules/ExchangeOnline/DistributionGroups/UserControls/EoDistributionListTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountList" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountList.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Distribution List Member Of" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<uc:EoDistributionListTabs ID="tabs" runat="server" SelectedTab="eo_dlist_memberof" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGroups" runat="server" />
<asp:Panel ID="GroupsPanel" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:ExchangeOnlineAccountList ID="Members" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
