<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.DeviceBackupReport" %>
<asp:Label ID="lblDate" runat="server" Text="Date" />
<asp:TextBox ID="txtDate" runat="server" />
<asp:Label ID="lblCount" runat="server" Text="Count" />
<asp:TextBox ID="txtDaysCount" runat="server" />
