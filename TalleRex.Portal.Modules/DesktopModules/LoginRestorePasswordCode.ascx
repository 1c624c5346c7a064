<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.LoginRestorePasswordCode" %>
<%@ Register TagPrefix="uc" TagName="Recaptcha" Src="~/DesktopModules/Recaptcha.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:TextBox ID="txtCode" runat="server" />
<uc:Recaptcha ID="Recaptcha1" runat="server" />
<asp:RequiredFieldValidator ID="usernameValidator" runat="server" ControlToValidate="txtCode" ErrorMessage="Enter the code" />
<asp:Button ID="btnSend" runat="server" Text="Verify Code" OnClick="btnVerifyCode_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
<asp:Button ID="btnResend" runat="server" Text="Resend" CausesValidation="false" OnClick="btnResend_Click" />
