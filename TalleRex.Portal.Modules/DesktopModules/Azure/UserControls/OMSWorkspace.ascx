<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.UserControls.OMSWorkspace" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="colOMSWorkspace" runat="server" />
<asp:Panel ID="panelOMSWorkspace" runat="server" />
<asp:HiddenField ID="hdSelectedLocation" runat="server" />
<div id="fgWorkspaces" runat="server" visible="false">
<asp:Label ID="lblWorkspaces" runat="server" Text="Workspaces" />
<asp:DropDownList ID="ddlWorkspaces" OnSelectedIndexChanged="ddlWorkspaces_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Text" DataValueField="Value" />
</div>
<asp:Label ID="lblResourceGroup" runat="server" Text="Resource Group" />
<asp:DropDownList ID="dlResourceGroup" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:Label ID="lblResourceGroupName" runat="server" Text="Resource Group Name" />
<asp:TextBox ID="txtResourceGroupName" runat="server" />
<asp:Label ID="lblLocation" runat="server" Text="Location" />
<asp:DropDownList ID="dlAzureLocation" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="dlAzureLocation" ErrorMessage="Select the Azure location" />
<asp:Label ID="lblWorkspaceName" runat="server" Text="Workspace Name" />
<asp:TextBox ID="txtWorkspaceName" runat="server" />
<asp:Label ID="lblSku" runat="server" Text="Sku" />
<asp:DropDownList ID="ddlSku" runat="server" />
<asp:Label ID="lblDataRetention" runat="server" Text="Data Retention" />
<asp:TextBox ID="txtDataRetention" runat="server" />
<asp:RangeValidator ID="vlRetentionData" runat="server" ControlToValidate="txtDataRetention" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Data retention in days must be a whole number of 0 or more" />
<tr:CollapsiblePanel ID="colWindowsEventLogs" runat="server" />
<asp:Panel ID="panelcolWindowsEventLogs" runat="server" />
<asp:Label ID="lblApplication" runat="server" Text="Application" />
<tr:SimpleCheckBox ID="chkApplication" runat="server" />
<asp:Label ID="lblSystem" runat="server" Text="System" />
<tr:SimpleCheckBox ID="chkSystem" runat="server" />
<asp:Label ID="lblTalleRex" runat="server" Text="Talle Rex" />
<tr:SimpleCheckBox ID="chkTalleRex" runat="server" />
<asp:Label ID="lblCYNEDEXAutopilot" runat="server" Text="CYNEDEXAutopilot" />
<tr:SimpleCheckBox ID="chkCYNEDEXAutopilot" runat="server" />
<tr:SimpleButton ID="btCreateWorkspace" OnClick="btCreateWorkspace_OnClick" runat="server" Text="Create Workspace" />
<tr:SimpleButton ID="btRemoveWorkspace" OnClick="btRemoveWorkspace_OnClick" runat="server" Text="Remove Workspace" />
