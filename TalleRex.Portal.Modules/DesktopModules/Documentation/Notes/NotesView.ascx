<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Notes.NotesView" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DocumentationTabs" Src="~/DesktopModules/Documentation/Notes/DocumentationTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="NotesViewGrid" Src="~/DesktopModules/Documentation/Notes/NotesViewGrid.ascx" %>
<tr:PageTitleControl ID="notesPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:DocumentationTabs ID="tabs" runat="server" SelectedTab="view_notes" />
<uc:NotesViewGrid ID="notesViewGrid" runat="server" />
