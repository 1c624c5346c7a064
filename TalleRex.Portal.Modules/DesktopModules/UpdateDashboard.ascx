<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UpdateDashboard" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" TagName="UpdateDashboardScheduleTime" Src="~/DesktopModules/ScheduleTaskControls/UpdateDashboardScheduleTime.ascx" %>
<div id="divUpdateScript" runat="server"></div>
<asp:UpdatePanel ID="schedulesUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="hdnMaintenanceTimerEnabled" runat="server" />
<asp:HiddenField ID="hdnTasksTimerEnabled" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="locLatest" runat="server" Text="Latest" />
<asp:Label ID="lblLatest" runat="server" Text="Latest" />
<asp:Label ID="lblDbLatest" runat="server" Text="Db Latest" />
<tr:CollapsiblePanel ID="secMode" runat="server" />
<asp:Panel ID="panMode" runat="server" />
<asp:Label ID="lblModeOff" runat="server" Text="Mode Off" />
<asp:Image ID="ImageLoading2" runat="server" />
<asp:Label ID="lblModeStarting" runat="server" Text="Mode Starting" />
<asp:Label ID="lblModeStartingTasks" runat="server" Text="Mode Starting Tasks" />
<asp:Label ID="lblModeOn" runat="server" Text="Mode On" />
<tr:SimpleCheckBox ID="chkAutoDisableMode" runat="server" />
<tr:SimpleButton ID="btnSetModeOn" runat="server" Text="Set Mode On" OnClick="btnSetModeOn_OnClick" />
<tr:SimpleButton ID="btnSetModeOff" runat="server" Text="Set Mode Off" OnClick="btnSetModeOff_OnClick" />
<asp:Image ID="ImageLoading" runat="server" />
<asp:Label ID="lblUpdateProgress" runat="server" Text="Update Progress" />
<asp:Label ID="lblMail" runat="server" Text="Mail" />
<asp:TextBox ID="txtMail" runat="server" />
<asp:RequiredFieldValidator ID="RequiredEmailValidator" runat="server" ControlToValidate="txtMail" ErrorMessage="Enter an e-mail address" />
<asp:RegularExpressionValidator ID="RequiredRegularExpressionEmailValidator" runat="server" ControlToValidate="txtMail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid e-mail address" />
<asp:Label ID="lblEmailValidMsg" runat="server" Text="Separate several e-mail addresses with commas" />
<tr:SimpleButton ID="UpdateNotificationEmails" runat="server" Text="Update Notification Emails" OnClick="btnUpdateNotificationEmails_OnClick" />
<asp:Panel ID="panMachines" runat="server" />
<tr:SimpleButton ID="btnUpgradeAll" runat="server" Text="Upgrade All" OnClick="btnUpgradeAll_OnClick" />
<tr:SimpleButton ID="btnForceStop" runat="server" Text="Force Stop" OnClick="btnForceStop_OnClick" />
<tr:SimpleCheckBox ID="chkSelectAll" runat="server" />
<asp:Repeater ID="dlServers" OnItemCommand="dlServers_OnRowCommand" runat="server"><ItemTemplate><asp:Button ID="btnGetLog" runat="server" Text="Get Log" /><asp:Button ID="btnUpgrade" OnClick="btnUpgrade_OnClick" runat="server" Text="Upgrade" /><asp:CheckBox ID="chkSelectService" Text="Select Service" runat="server" /><asp:HiddenField ID="hdnPrimaryServerId" runat="server" /></ItemTemplate></asp:Repeater>
<tr:CollapsiblePanel ID="ScheduleTimeCollapsiblePanel" runat="server" />
<asp:Panel ID="ScheduleTimePanel" runat="server" />
<tr:UpdateDashboardScheduleTime ID="UpdateDashboardScheduleTime" runat="server" />
<tr:CollapsiblePanel ID="secLog" runat="server" />
<asp:Panel ID="panLog" runat="server" />
<asp:Label ID="lblLastLog" runat="server" Text="Last Log" />
