<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.PeerResetPassword" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="PasswrodResetUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Localize ID="locSendTo" runat="server" Text="Send To" />
<asp:RadioButton ID="rbtnEmail" Text="Email" runat="server" GroupName="SendToGroup" Checked="true" AutoPostBack="true" OnCheckedChanged="SendToGroupCheckedChanged" />
<asp:RadioButton ID="rbtnMobile" Text="Mobile" runat="server" GroupName="SendToGroup" AutoPostBack="true" OnCheckedChanged="SendToGroupCheckedChanged" />
<div id="EmailRow" runat="server">
<asp:Localize ID="locEmailAddress" runat="server" Text="Email Address" />
<asp:TextBox ID="txtEmailAddress" runat="server" />
<asp:RequiredFieldValidator ID="valEmailAddress" runat="server" ControlToValidate="txtEmailAddress" ErrorMessage="Enter the e-mail address" />
<asp:RegularExpressionValidator ID="regexEmailValid" runat="server" ControlToValidate="txtEmailAddress" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid e-mail address" />
</div>
<div id="MobileRow" runat="server" Visible="false">
<asp:Localize ID="locMobile" runat="server" Text="Mobile" />
<asp:TextBox ID="txtMobile" runat="server" />
<tr:SimpleCheckBox ID="chkSaveAsMobile" runat="server" />
<asp:RequiredFieldValidator ID="valMobile" runat="server" ControlToValidate="txtMobile" ErrorMessage="Enter the mobile number" />
<asp:RegularExpressionValidator ID="regexMobileValid" runat="server" ControlToValidate="txtMobile" ValidationExpression="\+?[\d\s().\-]{7,20}" ErrorMessage="Enter a valid mobile number" />
</div>
<asp:Localize ID="locReason" runat="server" Text="Reason" />
<asp:TextBox ID="txtReason" runat="server" />
<asp:RequiredFieldValidator ID="valReason" runat="server" ControlToValidate="txtReason" ErrorMessage="Enter the reason" />
<tr:SimpleButton ID="btnResetPassoword" runat="server" Text="Reset Password" OnClick="btnResetPassoword_Click" />
