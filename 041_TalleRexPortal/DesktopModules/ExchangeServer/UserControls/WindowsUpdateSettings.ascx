<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.WindowsUpdateSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="colPanelSettings" runat="server" />
<asp:Panel ID="pnlSettings" runat="server" />
<asp:Label ID="lblEnabled" runat="server" Text="Enabled" />
<tr:BootstrapDropDownList ID="ddlEnabled" runat="server" />
<div id="windowsAutoUpdateSettingsBlock" runat="server"></div>
<asp:Label ID="lblAuOptions" runat="server" Text="Au Options" />
<tr:BootstrapDropDownList ID="ddlAuOptions" runat="server" />
<div id="windowsAutoUpdateOptionsBlock" runat="server"></div>
<asp:Label ID="lblScheduledInstallDay" runat="server" Text="Scheduled Install Day" />
<tr:BootstrapDropDownList ID="ddlScheduledInstallDay" runat="server" />
<asp:Label ID="lblScheduledInstallTime" runat="server" Text="Scheduled Install Time" />
<tr:BootstrapDropDownList ID="ddlScheduledInstallTime" runat="server" />
<asp:Label ID="lblAutoRebootWithLoggedOnUsers" runat="server" Text="Auto Reboot With Logged On Users" />
<tr:SimpleCheckBox ID="chkAutoRebootWithLoggedOnUsers" runat="server" />
<asp:Label ID="lblAlwaysAutoRebootAtScheduledTime" runat="server" Text="Always Auto Reboot At Scheduled Time" />
<tr:SimpleCheckBox ID="cbAlwaysAutoRebootAtScheduledTime" runat="server" OnCheckedChanged="cbAlwaysAutoRebootAtScheduledTime_CheckedChanged" AutoPostBack="true" />
<asp:Label ID="lblAlwaysAutoRebootAtScheduledTimeMinutes" runat="server" Text="Always Auto Reboot At Scheduled Time Minutes" />
<asp:TextBox ID="txtAlwaysAutoRebootAtScheduledTimeMinutes" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAlwaysAutoRebootAtScheduledTimeMinutes" runat="server" ControlToValidate="txtAlwaysAutoRebootAtScheduledTimeMinutes" />
<asp:RangeValidator ID="valRangeAlwaysAutoRebootAtScheduledTimeMinutes" runat="server" ControlToValidate="txtAlwaysAutoRebootAtScheduledTimeMinutes" MinimumValue="0" MaximumValue="2147483647" Type="Integer" />
<div id="windowsUpdateSettingsBlock" runat="server"></div>
<asp:Label ID="lblIncludeRecommendedUpdates" runat="server" Text="Include Recommended Updates" />
<tr:SimpleCheckBox ID="chkIncludeRecommendedUpdates" runat="server" />
<asp:Label ID="lblAllowMUUpdateService" runat="server" Text="Allow MUUpdate Service" />
<tr:SimpleCheckBox ID="cbAllowMUUpdateService" runat="server" />
<asp:Label ID="lblSetAutoRestartReqNotificationDismissal" runat="server" Text="Set Auto Restart Req Notification Dismissal" />
<tr:SimpleCheckBox ID="cbSetAutoRestartRequiredNotificationDismissal" runat="server" OnCheckedChanged="cbSetAutoRestartRequiredNotificationDismissal_CheckedChanged" AutoPostBack="true" />
<asp:Label ID="lblAutoRestartReqNotificationDismissal" runat="server" Text="Auto Restart Req Notification Dismissal" />
<tr:BootstrapDropDownList ID="ddlAutoRestartReqNotificationDismissal" runat="server" />
<asp:Label ID="lblSetActiveHours" runat="server" Text="Set Active Hours" />
<tr:SimpleCheckBox ID="cbSetActiveHours" runat="server" OnCheckedChanged="cbSetActiveHours_CheckedChanged" AutoPostBack="true" />
<asp:Label ID="lblActiveHoursStart" runat="server" Text="Active Hours Start" />
<tr:BootstrapDropDownList ID="ddlActiveHoursStart" runat="server" />
<asp:Label ID="lblActiveHoursEnd" runat="server" Text="Active Hours End" />
<tr:BootstrapDropDownList ID="ddlActiveHoursEnd" runat="server" />
