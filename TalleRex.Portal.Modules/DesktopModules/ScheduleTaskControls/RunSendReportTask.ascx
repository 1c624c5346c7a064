<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.RunSendReportTask" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="updPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="itemIdOfOrg" runat="server" />
<asp:HiddenField ID="organizationId" runat="server" />
<asp:HiddenField ID="organizationPackageId" runat="server" />
<asp:HiddenField ID="scheduleId" runat="server" />
<asp:Panel ID="panelSendNow" runat="server" />
<asp:Label ID="lblMail" runat="server" Text="Mail" />
<asp:TextBox ID="txtMail" runat="server" />
<asp:RequiredFieldValidator ID="RequiredEmailValidator" runat="server" ControlToValidate="txtMail" ErrorMessage="Enter an e-mail address" />
<tr:SimpleButton ID="btnSendNow" runat="server" Text="Send Now" OnClick="btnSendNow_Click" />
<tr:SimpleCheckBox ID="cbEnableSchedule" OnCheckedChanged="cbEnableSchedule_OnCheckedChanged" AutoPostBack="true" runat="server" />
<asp:Panel ID="panelSchedule" runat="server">
<asp:Label ID="lblMailForSchedule" runat="server" Text="Mail For Schedule" />
<asp:TextBox ID="txtMailForSchedule" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtMailForSchedule" ErrorMessage="Enter an e-mail address for the schedule" />
<asp:Label ID="lblSchedule" runat="server" Text="Schedule" />
<tr:BootstrapDropDownList ID="ddlSchedule" runat="server" OnSelectedIndexChanged="ddlSchedule_SelectedIndexChanged" AutoPostBack="true" />
<asp:Label ID="lblStartTime" runat="server" Text="Start Time" />
<tr:ScheduleTime ID="timeStartTime" runat="server" />
<div id="tblWeekly" runat="server">
<asp:Label ID="lblWeekDay" runat="server" Text="Week Day" />
<asp:TextBox ID="txtWeekDay" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtWeekDay" ErrorMessage="Enter the day of the week" />
<asp:RangeValidator ID="RangeValidatorWeekDay" runat="server" ControlToValidate="txtWeekDay" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Day of the week must be a whole number of 0 or more" />
</div>
<div id="tblMonthly" runat="server">
<asp:Label ID="lblMonthDay" runat="server" Text="Month Day" />
<asp:TextBox ID="txtMonthDay" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtMonthDay" ErrorMessage="Enter the day of the month" />
</div>
<asp:Label ID="lblMaxExecutionTime" runat="server" Text="Max Execution Time" />
<tr:ScheduleInterval ID="intMaxExecutionTime" runat="server" />
</asp:Panel>
<tr:SimpleButton ID="btnSaveSchedule" runat="server" Text="Save Schedule" OnClick="btnSaveSchedule_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
