<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.NotificationSystem.NotificationControl" %>
<a id="NotificationIcon" runat="server"></a>
