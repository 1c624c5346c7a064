<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.FirstUserSetup" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Panel ID="FirstUserSetupPanel" runat="server">
<asp:Label ID="lblUsername" runat="server" Text="Username" />
<asp:TextBox ID="txtUsername" runat="server" />
<asp:RequiredFieldValidator ID="valRequireUsername" runat="server" ControlToValidate="txtUsername" ErrorMessage="Enter the username" />
<tr:PasswordControlTable ID="userPassword" runat="server" />
<asp:Button ID="btnChangeLoginAndPassword" runat="server" Text="Change Login and Password" OnClick="btnChangeLoginAndPassword_Click" />
</asp:Panel>
