<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoContactMailFlow" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoContactsTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/EoContactsTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoMailFlow" Src="~/DesktopModules/ExchangeOnline/UserControls/EoMailFlow.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Contact Mail Flow" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<uc:EoContactsTabs ID="tabs" runat="server" SelectedTab="eo_contact_mail_flow" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:EoMailFlow ID="eoMailFlow" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
