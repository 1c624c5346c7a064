<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Notes.NotesPasswords" %>
<%@ Register TagPrefix="uc" TagName="NotesLogTabs" Src="~/DesktopModules/Documentation/Notes/NotesLogTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="PasswordsViewGrid" Src="~/DesktopModules/Documentation/Passwords/PasswordsViewGrid.ascx" %>
<uc:NotesLogTabs ID="tabs" runat="server" SelectedTab="linked_item_password" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:PasswordsViewGrid ID="passwordsViewGrid" runat="server" />
