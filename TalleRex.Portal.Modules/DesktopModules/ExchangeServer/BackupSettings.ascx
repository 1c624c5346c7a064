<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.BackupSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="SettingsBackupReportPolicy" Src="~/DesktopModules/ExchangeServer/SettingsBackupReportPolicy.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Backup Settings" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:SettingsBackupReportPolicy ID="settings" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="btnCancel_Click" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
<asp:ValidationSummary ID="valSummary" runat="server" />
