<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationUserNotesView" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="NotesViewGrid" Src="~/DesktopModules/Documentation/Notes/NotesViewGrid.ascx" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="User Notes" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:UserTabs ID="UserTabsId" runat="server" />
<uc:NotesViewGrid ID="notesViewGrid" runat="server" />
