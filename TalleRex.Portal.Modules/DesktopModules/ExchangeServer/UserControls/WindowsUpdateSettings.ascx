<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.WindowsUpdateSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="colPanelSettings" runat="server" />
<asp:Panel ID="pnlSettings" runat="server" />
<asp:Label ID="lblEnabled" runat="server" Text="Enabled" />
<tr:BootstrapDropDownList ID="ddlEnabled" OnSelectedIndexChanged="ddlEnabled_OnSelectedIndexChanged" AutoPostBack="true" runat="server"><asp:ListItem Value="" Text="Not configured" /><asp:ListItem Value="True" Text="Enabled" /><asp:ListItem Value="False" Text="Disabled" /></tr:BootstrapDropDownList>
<div id="windowsAutoUpdateSettingsBlock" runat="server">
<asp:Label ID="lblAuOptions" runat="server" Text="Au Options" />
<tr:BootstrapDropDownList ID="ddlAuOptions" OnSelectedIndexChanged="ddlAuOptions_OnSelectedIndexChanged" AutoPostBack="true" runat="server"><asp:ListItem Value="NotifyBeforeDownload" Text="Notify before download" /><asp:ListItem Value="AutomaticallyDownloadAndNotify" Text="Automatically download and notify" /><asp:ListItem Value="AutomaticallyDownloadAndInstall" Text="Automatically download and schedule installation" /><asp:ListItem Value="RequiredAndUserControlled" Text="Required and user controlled" /></tr:BootstrapDropDownList>
<div id="windowsAutoUpdateOptionsBlock" runat="server">
<asp:Label ID="lblScheduledInstallDay" runat="server" Text="Scheduled Install Day" />
<tr:BootstrapDropDownList ID="ddlScheduledInstallDay" runat="server"><asp:ListItem Value="EveryDay" Text="Every Day" /><asp:ListItem Value="Sunday" Text="Sunday" /><asp:ListItem Value="Monday" Text="Monday" /><asp:ListItem Value="Tuesday" Text="Tuesday" /><asp:ListItem Value="Wednesday" Text="Wednesday" /><asp:ListItem Value="Thursday" Text="Thursday" /><asp:ListItem Value="Friday" Text="Friday" /><asp:ListItem Value="Saturday" Text="Saturday" /></tr:BootstrapDropDownList>
<asp:Label ID="lblScheduledInstallTime" runat="server" Text="Scheduled Install Time" />
<tr:BootstrapDropDownList ID="ddlScheduledInstallTime" runat="server"><asp:ListItem Value="0" Text="00:00" /><asp:ListItem Value="1" Text="01:00" /><asp:ListItem Value="2" Text="02:00" /><asp:ListItem Value="3" Text="03:00" /><asp:ListItem Value="4" Text="04:00" /><asp:ListItem Value="5" Text="05:00" /><asp:ListItem Value="6" Text="06:00" /><asp:ListItem Value="7" Text="07:00" /><asp:ListItem Value="8" Text="08:00" /><asp:ListItem Value="9" Text="09:00" /><asp:ListItem Value="10" Text="10:00" /><asp:ListItem Value="11" Text="11:00" /><asp:ListItem Value="12" Text="12:00" /><asp:ListItem Value="13" Text="13:00" /><asp:ListItem Value="14" Text="14:00" /><asp:ListItem Value="15" Text="15:00" /><asp:ListItem Value="16" Text="16:00" /><asp:ListItem Value="17" Text="17:00" /><asp:ListItem Value="18" Text="18:00" /><asp:ListItem Value="19" Text="19:00" /><asp:ListItem Value="20" Text="20:00" /><asp:ListItem Value="21" Text="21:00" /><asp:ListItem Value="22" Text="22:00" /><asp:ListItem Value="23" Text="23:00" /></tr:BootstrapDropDownList>
<asp:Label ID="lblAutoRebootWithLoggedOnUsers" runat="server" Text="Auto Reboot With Logged On Users" />
<tr:SimpleCheckBox ID="chkAutoRebootWithLoggedOnUsers" runat="server" />
<asp:Label ID="lblAlwaysAutoRebootAtScheduledTime" runat="server" Text="Always Auto Reboot At Scheduled Time" />
<tr:SimpleCheckBox ID="cbAlwaysAutoRebootAtScheduledTime" runat="server" OnCheckedChanged="cbAlwaysAutoRebootAtScheduledTime_CheckedChanged" AutoPostBack="true" />
<asp:Label ID="lblAlwaysAutoRebootAtScheduledTimeMinutes" runat="server" Text="Always Auto Reboot At Scheduled Time Minutes" />
<asp:TextBox ID="txtAlwaysAutoRebootAtScheduledTimeMinutes" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAlwaysAutoRebootAtScheduledTimeMinutes" runat="server" ControlToValidate="txtAlwaysAutoRebootAtScheduledTimeMinutes" ErrorMessage="Enter the minutes before the automatic reboot" />
<asp:RangeValidator ID="valRangeAlwaysAutoRebootAtScheduledTimeMinutes" runat="server" ControlToValidate="txtAlwaysAutoRebootAtScheduledTimeMinutes" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Minutes before the automatic reboot must be a whole number of 0 or more" />
</div>
</div>
<div id="windowsUpdateSettingsBlock" runat="server">
<asp:Label ID="lblIncludeRecommendedUpdates" runat="server" Text="Include Recommended Updates" />
<tr:SimpleCheckBox ID="chkIncludeRecommendedUpdates" runat="server" />
<asp:Label ID="lblAllowMUUpdateService" runat="server" Text="Allow MUUpdate Service" />
<tr:SimpleCheckBox ID="cbAllowMUUpdateService" runat="server" />
<asp:Label ID="lblSetAutoRestartReqNotificationDismissal" runat="server" Text="Set Auto Restart Req Notification Dismissal" />
<tr:SimpleCheckBox ID="cbSetAutoRestartRequiredNotificationDismissal" runat="server" OnCheckedChanged="cbSetAutoRestartRequiredNotificationDismissal_CheckedChanged" AutoPostBack="true" />
<asp:Label ID="lblAutoRestartReqNotificationDismissal" runat="server" Text="Auto Restart Req Notification Dismissal" />
<tr:BootstrapDropDownList ID="ddlAutoRestartReqNotificationDismissal" runat="server"><asp:ListItem Value="NotConfigured" Text="Not configured" /><asp:ListItem Value="Auto" Text="Auto" /><asp:ListItem Value="UserAction" Text="User action" /></tr:BootstrapDropDownList>
<asp:Label ID="lblSetActiveHours" runat="server" Text="Set Active Hours" />
<tr:SimpleCheckBox ID="cbSetActiveHours" runat="server" OnCheckedChanged="cbSetActiveHours_CheckedChanged" AutoPostBack="true" />
<asp:Label ID="lblActiveHoursStart" runat="server" Text="Active Hours Start" />
<tr:BootstrapDropDownList ID="ddlActiveHoursStart" runat="server"><asp:ListItem Value="0" Text="00:00" /><asp:ListItem Value="1" Text="01:00" /><asp:ListItem Value="2" Text="02:00" /><asp:ListItem Value="3" Text="03:00" /><asp:ListItem Value="4" Text="04:00" /><asp:ListItem Value="5" Text="05:00" /><asp:ListItem Value="6" Text="06:00" /><asp:ListItem Value="7" Text="07:00" /><asp:ListItem Value="8" Text="08:00" /><asp:ListItem Value="9" Text="09:00" /><asp:ListItem Value="10" Text="10:00" /><asp:ListItem Value="11" Text="11:00" /><asp:ListItem Value="12" Text="12:00" /><asp:ListItem Value="13" Text="13:00" /><asp:ListItem Value="14" Text="14:00" /><asp:ListItem Value="15" Text="15:00" /><asp:ListItem Value="16" Text="16:00" /><asp:ListItem Value="17" Text="17:00" /><asp:ListItem Value="18" Text="18:00" /><asp:ListItem Value="19" Text="19:00" /><asp:ListItem Value="20" Text="20:00" /><asp:ListItem Value="21" Text="21:00" /><asp:ListItem Value="22" Text="22:00" /><asp:ListItem Value="23" Text="23:00" /></tr:BootstrapDropDownList>
<asp:Label ID="lblActiveHoursEnd" runat="server" Text="Active Hours End" />
<tr:BootstrapDropDownList ID="ddlActiveHoursEnd" runat="server"><asp:ListItem Value="0" Text="00:00" /><asp:ListItem Value="1" Text="01:00" /><asp:ListItem Value="2" Text="02:00" /><asp:ListItem Value="3" Text="03:00" /><asp:ListItem Value="4" Text="04:00" /><asp:ListItem Value="5" Text="05:00" /><asp:ListItem Value="6" Text="06:00" /><asp:ListItem Value="7" Text="07:00" /><asp:ListItem Value="8" Text="08:00" /><asp:ListItem Value="9" Text="09:00" /><asp:ListItem Value="10" Text="10:00" /><asp:ListItem Value="11" Text="11:00" /><asp:ListItem Value="12" Text="12:00" /><asp:ListItem Value="13" Text="13:00" /><asp:ListItem Value="14" Text="14:00" /><asp:ListItem Value="15" Text="15:00" /><asp:ListItem Value="16" Text="16:00" /><asp:ListItem Value="17" Text="17:00" /><asp:ListItem Value="18" Text="18:00" /><asp:ListItem Value="19" Text="19:00" /><asp:ListItem Value="20" Text="20:00" /><asp:ListItem Value="21" Text="21:00" /><asp:ListItem Value="22" Text="22:00" /><asp:ListItem Value="23" Text="23:00" /></tr:BootstrapDropDownList>
</div>
