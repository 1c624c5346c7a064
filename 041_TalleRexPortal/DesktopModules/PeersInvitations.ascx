<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.PeersInvitations" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="PeersInvitationsDataTable" OnRowCommand="PeersInvitationsDataTable_OnRowCommand" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Title" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
