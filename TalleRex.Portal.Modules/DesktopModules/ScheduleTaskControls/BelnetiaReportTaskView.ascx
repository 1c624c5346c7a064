<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.BelnetiaReportTaskView" %>
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredEmail" runat="server" ControlToValidate="txtEmail" ErrorMessage="Enter the e-mail address" />
<asp:TextBox ID="txtOrganizationId" runat="server" />
