<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.LoginRestorePasswordChange" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Panel ID="PasswordPanel" runat="server">
<asp:Label ID="lblUsername2" runat="server" Text="User name" />
<asp:Literal ID="lblUsername" runat="server" Text="Username" />
<tr:PasswordControlBlock ID="userPassword" runat="server" />
<asp:Button ID="cmdChangePassword" runat="server" Text="Change Password" ValidationGroup="NewPassword" OnClick="cmdChangePassword_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" ValidationGroup="NewPassword" />
</asp:Panel>
