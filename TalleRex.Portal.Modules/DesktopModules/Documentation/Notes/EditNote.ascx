<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Notes.NotesEditNote" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexCKEditor" Src="~/DesktopModules/SkinControls/CynedexCKEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="TagSelector" Src="~/DesktopModules/Documentation/Tags/TagSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="AccessItemsEditor" Src="~/DesktopModules/Documentation/AccessItemsEditor.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<input type="hidden" id="isPrivateValue" runat="server" />
<tr:PageTitleControl ID="notesPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblNoteText" runat="server" Text="Note Text" />
<uc:CynedexCKEditor ID="txtNoteText" runat="server" />
<div id="peerAccessMainBlock" runat="server">
<asp:Label ID="lblNotePeersTag" runat="server" Text="Note Peers Tag" />
<uc:TagSelector ID="peerAccessMain" runat="server" TagType="PeerAccess" />
</div>
<div id="usersTagBlock" runat="server">
<asp:Label ID="lblNoteUsersTag" runat="server" Text="Note Users Tag" />
<uc:TagSelector ID="usersTag" runat="server" TagType="User" />
</div>
<div id="locationsTagBlock" runat="server">
<asp:Label ID="lblNoteLocationsTag" runat="server" Text="Note Locations Tag" />
<uc:TagSelector ID="locationsTag" runat="server" TagType="Location" />
</div>
<div id="devicesTagBlock" runat="server">
<asp:Label ID="lblNoteDevicesTag" runat="server" Text="Note Devices Tag" />
<uc:TagSelector ID="devicesTag" runat="server" TagType="Device" />
</div>
<asp:Label ID="lblNoteIsPrivate" runat="server" Text="Note Is Private" />
<tr:SimpleCheckBox ID="chkIsPrivate" runat="server" />
<asp:Label ID="lblPeersWithAccess" runat="server" Text="Peers With Access" />
<uc:AccessItemsEditor ID="peerWithAccess1" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="btnCancel_Click" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
<asp:ValidationSummary ID="valSummary" runat="server" />
