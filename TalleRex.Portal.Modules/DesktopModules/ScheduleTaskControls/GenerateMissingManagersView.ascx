<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.GenerateMissingManagersView" %>
<asp:Label ID="lblEmailToNotify" runat="server" Text="Email To Notify" />
<asp:TextBox ID="txtEmailToNotify" runat="server" />
