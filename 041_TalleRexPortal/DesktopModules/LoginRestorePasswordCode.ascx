<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.LoginRestorePasswordCode" %>
<%@ Register TagPrefix="uc" TagName="Recaptcha" Src="~/DesktopModules/Recaptcha.ascx" %>
<asp:TextBox ID="txtCode" runat="server" />
<uc:Recaptcha ID="Recaptcha1" runat="server" />
<asp:RequiredFieldValidator ID="usernameValidator" runat="server" ControlToValidate="txtCode" />
<asp:Button ID="btnSend" runat="server" />
<asp:Button ID="btnCancel" runat="server" OnClick="btnCancel_Click" />
<asp:Button ID="btnResend" runat="server" OnClick="btnResend_Click" />
