<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.SmartAdminSiteFooter" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:Localize ID="locPoweredBy" runat="server" Text="Powered By" />
<asp:Localize ID="locPoweredByLink" runat="server" Text="TalleRex" />
<asp:Localize ID="locVersion" runat="server" Text="Version" />
<tr:ProductVersion ID="wspVersion" runat="server" />
