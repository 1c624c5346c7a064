<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.SendExchangeOnlineDistributionListsReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="RunSendReportTask" Src="~/DesktopModules/ScheduleTaskControls/RunSendReportTask.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Send Distribution Lists Report" />
<uc:RunSendReportTask ID="RunReport" OnExitFromPage="RunReport_OnExitFromPage" runat="server" />
