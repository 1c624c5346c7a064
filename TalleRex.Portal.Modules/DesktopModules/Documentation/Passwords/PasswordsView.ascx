<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Passwords.PasswordsView" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DocumentationTabs" Src="~/DesktopModules/Documentation/Notes/DocumentationTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="PasswordsViewGrid" Src="~/DesktopModules/Documentation/Passwords/PasswordsViewGrid.ascx" %>
<tr:PageTitleControl ID="passwordsPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:DocumentationTabs ID="tabs" runat="server" SelectedTab="view_passwords" />
<uc:PasswordsViewGrid ID="passwordsViewGrid" runat="server" />
