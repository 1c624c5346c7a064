<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsAzurePolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="AzureBillingPolicyEditor" Src="~/DesktopModules/Azure/AzureBillingPolicyEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="OMSWorkspacePolicyEditor" Src="~/DesktopModules/Azure/OMSWorkspacePolicyEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="AuthorizePolicyEditor" Src="~/DesktopModules/Azure/AuthorizePolicyEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="AipPolicyEditor" Src="~/DesktopModules/Azure/AipPolicyEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="MsolServicePolicyEditor" Src="~/DesktopModules/Azure/MsolServicePolicyEditor.ascx" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secParameters" runat="server" />
<asp:Panel ID="BillingPanel" runat="server" />
<uc:AzureBillingPolicyEditor ID="azureBillingPolicy" runat="server" />
<tr:CollapsiblePanel ID="secOMSWorkspaceWindowsEventLogs" runat="server" />
<asp:Panel ID="OMSWorkspacePanel" runat="server" />
<uc:OMSWorkspacePolicyEditor ID="OMSWorkspacePolicy" runat="server" />
<tr:CollapsiblePanel ID="secAuthorizePolicy" runat="server" />
<asp:Panel ID="AuthorizePolicyPanel" runat="server" />
<uc:AuthorizePolicyEditor ID="AuthorizePolicyEditor1" OnAuthorizeMessage="AuthorizePolicyEditor1_OnAuthorizeMessage" runat="server" />
<tr:CollapsiblePanel ID="secAipPolicy" runat="server" />
<asp:Panel ID="AipPolicyPanel" runat="server" />
<uc:AipPolicyEditor ID="AipPolicyEditor1" runat="server" />
<tr:CollapsiblePanel ID="secMsolServicePolicy" runat="server" />
<asp:Panel ID="MsolServicePolicyPanel" runat="server" />
<uc:MsolServicePolicyEditor ID="MsolServicePolicyEditor1" runat="server" />
