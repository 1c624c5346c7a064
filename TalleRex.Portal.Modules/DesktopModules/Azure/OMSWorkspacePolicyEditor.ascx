<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.OMSWorkspacePolicyEditor" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="OMSWorkspacePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblApplication" runat="server" Text="Application" />
<tr:SimpleCheckBox ID="chkApplication" runat="server" />
<asp:Label ID="lblSystem" runat="server" Text="System" />
<tr:SimpleCheckBox ID="chkSystem" runat="server" />
<asp:Label ID="lblTalleRex" runat="server" Text="Talle Rex" />
<tr:SimpleCheckBox ID="chkTalleRex" runat="server" />
<asp:Label ID="lblCYNEDEXAutopilot" runat="server" Text="CYNEDEXAutopilot" />
<tr:SimpleCheckBox ID="chkCYNEDEXAutopilot" runat="server" />
