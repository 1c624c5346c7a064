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
<uc:TagSelector ID="peersAvailable" runat="server" />
<uc:TagSelector ID="ManagePeerAccess" runat="server" />
<button id="btnAlbumDelete" runat="server"></button>
<div id="tagsPeerAccess" runat="server"></div>
<uc:TagSelector ID="peerWithAccessAdmin" runat="server" />
<div id="tagsUsers" runat="server"></div>
<uc:TagSelector ID="usersTag" runat="server" />
<div id="tagsLocations" runat="server"></div>
<uc:TagSelector ID="locationsTag" runat="server" />
<div id="tagsDevices" runat="server"></div>
<uc:TagSelector ID="devicesTag" runat="server" />
<button id="btnImageDelete" runat="server"></button>
<tr:BootstrapDropDownList ID="userAlbums" runat="server" DataTextField="Name" DataValueField="Id" />
<div id="tagsPeerAccessMain" runat="server"></div>
<uc:TagSelector ID="peerAccessMain" runat="server" />
<div id="tagsUsersMain" runat="server"></div>
<uc:TagSelector ID="usersTagsMain" runat="server" />
<div id="tagsLocationsMain" runat="server"></div>
<uc:TagSelector ID="locationTagsMain" runat="server" />
<div id="tagsDevicesMain" runat="server"></div>
<uc:TagSelector ID="deviceTagsMain" runat="server" />
<button id="btnAddImage" runat="server"></button>
<button id="btnEditManageAlbum" runat="server"></button>
