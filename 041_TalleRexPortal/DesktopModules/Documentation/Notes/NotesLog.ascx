<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Notes.NotesLog" %>
<%@ Register TagPrefix="uc" TagName="NotesLogTabs" Src="~/DesktopModules/Documentation/Notes/NotesLogTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:NotesLogTabs ID="tabs" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="NotesLogDataTable" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Title" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
