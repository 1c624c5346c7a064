<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.UpdateDashboardScheduleTime" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ServerMachinesDropDownList" Src="~/DesktopModules/ServerMachinesDropDownList.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:UpdatePanel ID="updPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="itemIdOfOrg" runat="server" />
<asp:HiddenField ID="organizationId" runat="server" />
<asp:HiddenField ID="organizationPackageId" runat="server" />
<asp:HiddenField ID="scheduleId" runat="server" />
<asp:Panel ID="panelSchedule" runat="server">
<asp:Label ID="Label1" runat="server" />
<uc:ServerMachinesDropDownList ID="ServerMachinesDropDownList" runat="server" />
<asp:Label ID="lblDisableMaintenanceMode" runat="server" Text="Disable Maintenance Mode" />
<tr:SimpleCheckBox ID="chkDisableMaintenanceMode" runat="server" />
<asp:Label ID="lblExecuteOnce" runat="server" Text="Execute Once" />
<tr:SimpleCheckBox ID="chkExecuteOnce" runat="server" />
<asp:Label ID="lblSchedule" runat="server" Text="Schedule" />
<tr:BootstrapDropDownList ID="ddlSchedule" runat="server" OnSelectedIndexChanged="ddlSchedule_SelectedIndexChanged" AutoPostBack="true">
<asp:ListItem>Daily</asp:ListItem>
<asp:ListItem>Weekly</asp:ListItem>
<asp:ListItem>Monthly</asp:ListItem>
</tr:BootstrapDropDownList>
<asp:Label ID="lblStartTime" runat="server" Text="Start Time" />
<tr:ScheduleTime ID="timeStartTime" runat="server" />
<div id="tblWeekly" runat="server">
<asp:Label ID="lblWeekDay" runat="server" Text="Week Day" />
<asp:TextBox ID="txtWeekDay" runat="server" Text="1" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtWeekDay" ErrorMessage="Enter the day of the week" />
<asp:RangeValidator ID="RangeValidatorWeekDay" runat="server" ControlToValidate="txtWeekDay" MinimumValue="1" MaximumValue="7" Type="Integer" ErrorMessage="Day of the week must be a whole number from 1 to 7" />
</div>
<div id="tblMonthly" runat="server">
<asp:Label ID="lblMonthDay" runat="server" Text="Month Day" />
<asp:TextBox ID="txtMonthDay" runat="server" Text="1" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtMonthDay" ErrorMessage="Enter the day of the month" />
</div>
</asp:Panel>
<tr:SimpleButton ID="btnCreateOrUpdateSchedule" runat="server" Text="Create Auto-Update Schedule" OnClick="btnCreateOrUpdateSchedule_Click" />
<tr:SimpleButton ID="btnStartNow" runat="server" Text="Start Now" OnClick="btnStartNow_Click" />
<tr:SimpleButton ID="btnRemove" runat="server" Text="Remove" OnClick="btnRemove_Click" />
