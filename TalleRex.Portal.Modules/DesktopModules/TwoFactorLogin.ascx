<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.TwoFactorLogin" %>
<%@ Register TagPrefix="uc" TagName="Recaptcha" Src="~/DesktopModules/Recaptcha.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Panel ID="Panel" runat="server">
<div id="trTwoFactorAuth" runat="server"></div>
<asp:TextBox ID="txtTwoFactorAuth" runat="server" />
<uc:Recaptcha ID="Recaptcha1" runat="server" />
<asp:RequiredFieldValidator ID="codeValidator" runat="server" ControlToValidate="txtTwoFactorAuth" ErrorMessage="Enter the verification code" />
<asp:Button ID="cmdVerifycode" runat="server" Text="Verify Code" OnClick="cmdVerifycode_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
<asp:Button ID="btnResend" runat="server" Text="Resend" CausesValidation="false" OnClick="btnResend_Click" />
</asp:Panel>
