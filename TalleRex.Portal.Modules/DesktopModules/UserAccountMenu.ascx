<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserAccountMenu" %>
<asp:Localize ID="locMenuTitle" runat="server" Text="Account" />
<asp:Menu ID="menu" runat="server" />
