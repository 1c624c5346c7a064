<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.BackupReportEvent" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="BackupReportEvent_Job" Src="~/DesktopModules/ExchangeServer/UserControls/BackupReportEvent_Job.ascx" %>
<%@ Register TagPrefix="uc" TagName="BackupReportEvent_VM" Src="~/DesktopModules/ExchangeServer/UserControls/BackupReportEvent_VM.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divTitle" runat="server">
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Backup Report Event" />
</div>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:BackupReportEvent_Job ID="job" runat="server" Visible="false" />
<uc:BackupReportEvent_VM ID="vm" runat="server" Visible="false" />
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="buttonPanel_OnCancelClick" runat="server" />
<asp:ValidationSummary ID="valSummary" runat="server" />
