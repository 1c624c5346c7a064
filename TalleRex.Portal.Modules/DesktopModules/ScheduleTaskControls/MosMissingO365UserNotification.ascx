<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.MosMissingO365UserNotificationView" %>
<asp:Label ID="lblMailTo" runat="server" Text="Mail To" />
<asp:TextBox ID="txtMailTo" runat="server" />
