<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.AzureOMSWorkspaceSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="OMSWorkspace" Src="~/DesktopModules/Azure/UserControls/OMSWorkspace.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Azure OMS Workspace Settings" />
<asp:Literal ID="litOrganizationName" runat="server" Text="Organization Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:OMSWorkspace ID="OMSWorkspaceControl" OnShowResultMessage="OMSWorkspaceControl_OnShowResultMessage" runat="server" />
