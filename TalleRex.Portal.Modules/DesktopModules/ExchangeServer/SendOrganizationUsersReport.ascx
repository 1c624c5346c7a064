<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.SendOrganizationUsersReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="RunSendReportTask" Src="~/DesktopModules/ScheduleTaskControls/RunSendReportTask.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Send Organization Users Report" />
<uc:RunSendReportTask ID="RunOrganizationUsersReport" OnExitFromPage="RunOrganizationUsersReport_OnExitFromPage" runat="server" />
