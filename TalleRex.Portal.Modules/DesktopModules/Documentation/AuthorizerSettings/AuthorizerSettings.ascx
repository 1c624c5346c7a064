<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.AuthorizerSettings.AuthorizerSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="TagSelector" Src="~/DesktopModules/Documentation/Tags/TagSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Authorizer Settings" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Panel ID="Settings" runat="server" />
<asp:Label ID="lblAuthorizerPeer" runat="server" Text="Authorizer Peer" />
<uc:TagSelector ID="authorizerPeer" runat="server" TagType="PeerAccess" />
<div id="divAuthMess" runat="server">
<asp:Label ID="lblDisableAuthorizationMessage" runat="server" Text="Disable Authorization Message" />
<tr:SimpleCheckBox ID="chkDisableAuthorizationMessage" runat="server" />
</div>
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="btnSave_Click" OnCancelClick="btnCancel_Click" OnSaveExitClick="btnSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="valSummary" runat="server" />
