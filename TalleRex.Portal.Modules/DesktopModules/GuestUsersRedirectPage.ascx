<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.GuestUsersRedirectPage" %>
<div id="divPlaceHolder" runat="server"></div>
