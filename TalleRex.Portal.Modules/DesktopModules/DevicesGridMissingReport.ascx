<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DevicesGridMissingReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblMail" runat="server" Text="Mail" />
<asp:TextBox ID="txtMail" runat="server" />
<asp:RequiredFieldValidator ID="RequiredEmailValidator" runat="server" ControlToValidate="txtMail" ErrorMessage="Enter an e-mail address" />
<tr:SimpleButton ID="btnSendNow" runat="server" Text="Send Now" OnClick="btnSendNow_Click" />
<tr:SimpleMessageBox ID="messageText" runat="server" />
