<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoMailboxMailFlow" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoMailFlow" Src="~/DesktopModules/ExchangeOnline/UserControls/EoMailFlow.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Mailbox Mail Flow" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<uc:ExchangeOnlineMailboxTabs ID="tabs" runat="server" SelectedTab="eo_mailbox_mailflow" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:EoMailFlow ID="eoMailFlow" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
