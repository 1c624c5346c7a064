<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoDistributionGroupMailFlow" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoDistributionListTabs" Src="~/DesktopModules/ExchangeOnline/DistributionGroups/UserControls/EoDistributionListTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoMailFlow" Src="~/DesktopModules/ExchangeOnline/UserControls/EoMailFlow.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Distribution Group Mail Flow" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<uc:EoDistributionListTabs ID="tabs" runat="server" SelectedTab="eo_dlist_mailflow" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:EoMailFlow ID="eoMailFlow" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
