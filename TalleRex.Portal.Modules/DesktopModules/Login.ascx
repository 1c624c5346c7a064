<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Login" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<div class="login">
    <tr:SimpleMessageBox ID="messageBox" runat="server" />
    <p><asp:Label ID="lblUsername" runat="server" AssociatedControlID="txtUsername" Text="User name" />
        <asp:TextBox ID="txtUsername" runat="server" /></p>
    <p><asp:Label ID="lblPassword" runat="server" AssociatedControlID="txtPassword" Text="Password" />
        <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
    <p><asp:CheckBox ID="chkRemember" runat="server" Text="Remember me" /></p>
    <p><asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
        <asp:LinkButton ID="lnkForgotPassword" runat="server" Text="Forgot your password?" OnClick="lnkForgotPassword_Click" /></p>
</div>
