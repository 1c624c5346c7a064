<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.ScheduleTaskView.EmptyView" %>
<asp:Label ID="lblNoConfiguration" runat="server" Text="No Configuration" />
