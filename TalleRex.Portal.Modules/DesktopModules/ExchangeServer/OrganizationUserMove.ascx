<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationUserMove" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Move User {0}" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secSelectOrganizationMove" runat="server" />
<asp:Panel ID="panelMoveOptions" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<tr:BootstrapDropDownList ID="ddlSpaceOrgs" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSpaceOrgs_SelectedIndexChanged" />
<tr:CollapsiblePanel ID="secUserSettings" runat="server" />
<asp:Panel ID="panelUserSettings" runat="server" />
<asp:Localize ID="locUserPrincipalName" runat="server" Text="User Principal Name" />
<asp:Label ID="lblUserPrincipalName" runat="server" Text="User Principal Name" />
<asp:Localize ID="locLoginName" runat="server" Text="Login Name" />
<tr:EmailAddress ID="upn" runat="server" />
<asp:Localize ID="locDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireDisplayName" runat="server" ControlToValidate="txtDisplayName" ErrorMessage="Enter the display name" />
<tr:PasswordControlTable ID="password" runat="server" />
<asp:Button ID="btnMoveUser" runat="server" Text="Move User" OnClick="btnMoveUser_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
