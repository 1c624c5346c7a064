<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.CleanAuditLog" %>
<asp:Label ID="lblNumberOfDays" runat="server" Text="Number Of Days" />
<asp:TextBox ID="txtNumberOfDays" runat="server" />
