<%@ Control Language="C#" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" TagName="SmartAdminTop" Src="~/DesktopModules/SkinControls/SmartAdminTop.ascx" %>
<%@ Register TagPrefix="tr" TagName="SmartAdminLeft" Src="~/DesktopModules/SkinControls/SmartAdminLeft.ascx" %>
<%@ Register TagPrefix="tr" TagName="SmartAdminSiteFooter" Src="~/DesktopModules/SkinControls/SmartAdminSiteFooter.ascx" %>
<div class="portal">
    <%-- The page's message box, first in the page so that it is the one modules whose markup holds none find (the
         skin controls hold boxes of their own): their messages show here. --%>
    <tr:SimpleMessageBox ID="messageBox" runat="server" />
    <header><tr:SmartAdminTop ID="top" runat="server" /></header>
    <aside><tr:SmartAdminLeft ID="left" runat="server" /></aside>
    <div class="portal-content">
        <h1><asp:Label ID="lblModuleTitle" runat="server" /></h1>
        <asp:PlaceHolder ID="ContentPane" runat="server" />
    </div>
    <footer><tr:SmartAdminSiteFooter ID="footer" runat="server" /></footer>
</div>
