<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.MigrationPolicyEditor" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="OrgIdPolicyPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleCheckBox ID="enablePolicyCheckBox" runat="server" />
