<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.PhotoGallery.PhotoGallery" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="TagSelector" Src="~/DesktopModules/Documentation/Tags/TagSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:HiddenField ID="LoggedIserId" runat="server" />
<asp:HiddenField ID="LoggedIserRole" runat="server" />
<asp:HiddenField ID="CurrentTagType" runat="server" />
<asp:HiddenField ID="CurrentTagTypeId" runat="server" />
<asp:HiddenField ID="IsCurrentSelectedUserServerAdmin" runat="server" />
<button id="btnAddAlbum" runat="server"></button>
<uc:TagSelector ID="peersAvailable" runat="server" TagType="PeerAccess" />
<uc:TagSelector ID="ManagePeerAccess" runat="server" TagType="PeerAccess" />
<button id="btnAlbumDelete" runat="server"></button>
<div id="tagsPeerAccess" runat="server">
<uc:TagSelector ID="peerWithAccessAdmin" runat="server" TagType="PeerAccess" />
</div>
<div id="tagsUsers" runat="server">
<uc:TagSelector ID="usersTag" runat="server" TagType="User" />
</div>
<div id="tagsLocations" runat="server">
<uc:TagSelector ID="locationsTag" runat="server" TagType="Location" />
</div>
<div id="tagsDevices" runat="server">
<uc:TagSelector ID="devicesTag" runat="server" TagType="Device" />
</div>
<button id="btnImageDelete" runat="server"></button>
<tr:BootstrapDropDownList ID="userAlbums" runat="server" DataTextField="Name" DataValueField="Id" />
<div id="tagsPeerAccessMain" runat="server">
<uc:TagSelector ID="peerAccessMain" runat="server" TagType="PeerAccess" />
</div>
<div id="tagsUsersMain" runat="server">
<uc:TagSelector ID="usersTagsMain" runat="server" TagType="User" />
</div>
<div id="tagsLocationsMain" runat="server">
<uc:TagSelector ID="locationTagsMain" runat="server" TagType="Location" />
</div>
<div id="tagsDevicesMain" runat="server">
<uc:TagSelector ID="deviceTagsMain" runat="server" TagType="Device" />
</div>
<button id="btnAddImage" runat="server"></button>
<button id="btnEditManageAlbum" runat="server"></button>
