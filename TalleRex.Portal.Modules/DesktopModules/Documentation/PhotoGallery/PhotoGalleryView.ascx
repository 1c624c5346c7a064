<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.PhotoGallery.PhotoGalleryView" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DocumentationTabs" Src="~/DesktopModules/Documentation/Notes/DocumentationTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="PhotoGallery" Src="~/DesktopModules/Documentation/PhotoGallery/PhotoGallery.ascx" %>
<tr:PageTitleControl ID="notesPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:DocumentationTabs ID="tabs" runat="server" SelectedTab="view_photo_gallery" />
<uc:PhotoGallery ID="phtGallery" runat="server" />
