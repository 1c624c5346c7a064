<%@ Control Language="C#" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" TagName="SmartAdminSiteFooter" Src="~/DesktopModules/SkinControls/SmartAdminSiteFooter.ascx" %>
<%-- The skin of the pages a visitor opens before signing in: no top bar or menu, which are the signed-in user's. --%>
<div class="portal">
    <div class="portal-content">
        <h1><asp:Label ID="lblModuleTitle" runat="server" /></h1>
        <%-- The page's message box: modules whose markup holds none show their messages here. --%>
        <tr:SimpleMessageBox ID="messageBox" runat="server" />
        <asp:PlaceHolder ID="ContentPane" runat="server" />
    </div>
    <footer><tr:SmartAdminSiteFooter ID="footer" runat="server" /></footer>
</div>
