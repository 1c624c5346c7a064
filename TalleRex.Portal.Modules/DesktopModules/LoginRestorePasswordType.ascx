<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.LoginRestorePasswordType" %>
<div class="login-restore">
    <asp:RadioButton ID="radSms" runat="server" GroupName="restoreType" Visible="false" />
    <asp:RadioButton ID="radEmail" runat="server" GroupName="restoreType" Visible="false" />
    <asp:Button ID="btnSend" runat="server" Text="Send" OnClick="btnSendCode_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
</div>
