<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Passwords.PasswordsEditPassword" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="TagSelector" Src="~/DesktopModules/Documentation/Tags/TagSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="AccessItemsEditor" Src="~/DesktopModules/Documentation/AccessItemsEditor.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<input type="hidden" id="isPrivateValue" runat="server" />
<tr:PageTitleControl ID="passwordsPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblDescription" runat="server" Text="Description" />
<asp:TextBox ID="txtDescription" runat="server" />
<asp:Label ID="lblPassword" runat="server" Text="Password" />
<tr:PasswordControl ID="txtPassword" runat="server" />
<asp:LinkButton ID="lbShowPassword" runat="server" OnClick="lbShowPassword_Click" Text="Show password" />
<div id="peerAccessMainBlock" runat="server">
<asp:Label ID="lblPasswordPeersTag" runat="server" Text="Password Peers Tag" />
<uc:TagSelector ID="peerAccessMain" runat="server" TagType="PeerAccess" />
</div>
<div id="usersTagBlock" runat="server">
<asp:Label ID="lblPasswordUsersTag" runat="server" Text="Password Users Tag" />
<uc:TagSelector ID="usersTag" runat="server" TagType="User" />
</div>
<div id="locationsTagBlock" runat="server">
<asp:Label ID="lblPasswordLocationsTag" runat="server" Text="Password Locations Tag" />
<uc:TagSelector ID="locationsTag" runat="server" TagType="Location" />
</div>
<div id="devicesTagBlock" runat="server">
<asp:Label ID="lblPasswordDevicesTag" runat="server" Text="Password Devices Tag" />
<uc:TagSelector ID="devicesTag" runat="server" TagType="Device" />
</div>
<div id="divNotesTag" runat="server"></div>
<asp:Label ID="lblNotesTag" runat="server" Text="Notes Tag" />
<uc:TagSelector ID="notesTag" runat="server" TagType="Note" />
<asp:Label ID="lblPasswordIsPrivate" runat="server" Text="Password Is Private" />
<tr:SimpleCheckBox ID="chkIsPrivate" runat="server" />
<asp:Label ID="lblPeersWithAccess" runat="server" Text="Peers With Access" />
<uc:AccessItemsEditor ID="peerWithAccess1" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="btnCancel_Click" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
<asp:ValidationSummary ID="valSummary" runat="server" />
