<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeMailboxOutOfOffice" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexCKEditor" Src="~/DesktopModules/SkinControls/CynedexCKEditor.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:MailboxTitle ID="MailboxTitle" runat="server" />
<tr:MailboxTabs ID="tabs" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Panel ID="General" runat="server" />
<asp:Panel ID="Dates" runat="server">
<asp:Localize ID="locStartDate" runat="server" Text="Start Date" />
<asp:TextBox ID="txtStartDate" runat="server" />
<asp:Localize ID="locEndDate" runat="server" Text="End Date" />
<asp:TextBox ID="txtEndDate" runat="server" />
</asp:Panel>
<asp:Panel ID="Messages" runat="server" />
<asp:Localize ID="locExternalMessage" runat="server" Text="External Message" />
<uc:CynedexCKEditor ID="txtExternalMessage" runat="server" />
<asp:Localize ID="locInternalMessage" runat="server" Text="Internal Message" />
<uc:CynedexCKEditor ID="txtInternalMessage" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
<tr:SimpleCheckBox ID="chkOooEnabled" runat="server" AutoPostBack="true" />
