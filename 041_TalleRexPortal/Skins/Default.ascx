<%@ Control Language="C#" %>
<div class="portal">
    <div class="portal-content">
        <h1><asp:Label ID="lblModuleTitle" runat="server" /></h1>
        <asp:PlaceHolder ID="ContentPane" runat="server" />
    </div>
</div>
