<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.NotificationSystem.NotificationControl" %>
<%-- The text is the icon's mark, as the theme's images are missing; Scripts/notification/SmartNotification.min.js shows its notices. --%>
<a id="NotificationIcon" runat="server">Notices</a>
