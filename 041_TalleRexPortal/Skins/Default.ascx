<%@ Control Language="C#" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<div class="portal">
    <div class="portal-content">
        <h1><asp:Label ID="lblModuleTitle" runat="server" /></h1>
        <%-- The page's message box: modules whose markup holds none show their messages here. --%>
        <tr:SimpleMessageBox ID="messageBox" runat="server" />
        <asp:PlaceHolder ID="ContentPane" runat="server" />
    </div>
</div>
