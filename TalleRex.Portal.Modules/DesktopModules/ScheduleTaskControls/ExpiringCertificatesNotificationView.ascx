<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.ExpiringCertificatesNotificationView" %>
<asp:Label ID="lblDayBefore" runat="server" Text="Day Before" />
<asp:TextBox ID="txtDaysBefore" runat="server" />
