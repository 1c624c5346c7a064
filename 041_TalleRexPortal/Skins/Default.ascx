<%@ Control Language="C#" %>
<div class="portal">
    <div class="portal-content">
        <asp:PlaceHolder ID="ContentPane" runat="server" />
    </div>
</div>
