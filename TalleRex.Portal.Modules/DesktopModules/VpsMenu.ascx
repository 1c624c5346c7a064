<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.VpsMenu" %>
<asp:Localize ID="locMenuTitle" runat="server" Text="Virtual servers" />
<div id="vpsMenu" runat="server">
<asp:Menu ID="menu" runat="server" />
</div>
