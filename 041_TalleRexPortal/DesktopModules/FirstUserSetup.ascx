<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.FirstUserSetup" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Panel ID="FirstUserSetupPanel" runat="server" />
<asp:Label ID="lblUsername" runat="server" Text="Username" />
<asp:TextBox ID="txtUsername" runat="server" />
<asp:RequiredFieldValidator ID="valRequireUsername" runat="server" ControlToValidate="txtUsername" />
<tr:PasswordControlTable ID="userPassword" runat="server" />
<asp:Button ID="btnChangeLoginAndPassword" runat="server" OnClick="btnChangeLoginAndPassword_Click" />
