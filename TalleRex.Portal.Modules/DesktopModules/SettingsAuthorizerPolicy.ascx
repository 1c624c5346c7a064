<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsAuthorizerPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="TagSelector" Src="~/DesktopModules/Documentation/Tags/TagSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblAuthorizerPeer" runat="server" Text="Authorizer Peer" />
<uc:TagSelector ID="authorizerPeer" runat="server" TagType="PeerAccess" />
<asp:Label ID="lblAvailableHours" runat="server" Text="Available Hours" />
<asp:HiddenField ID="SelectedHours" runat="server" />
<tr:BootstrapDropDownList ID="ddlAvailableHours" OnDataBinding="ddlAvailableHours_OnDataBinding" runat="server" />
<div id="Settings" runat="server">
<asp:Label ID="lblEnableAuthorizePeer" runat="server" Text="Enable Authorize Peer" />
<tr:SimpleCheckBox ID="chkEnableAuthorizePeer" runat="server" />
<div id="SettingsAuthorizationMessage" runat="server"></div>
<asp:Label ID="lblAuthorizationMessage" runat="server" Text="Authorization Message" />
<tr:SimpleCheckBox ID="chkAuthorizationMessage" runat="server" />
</div>
