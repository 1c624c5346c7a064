<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.O365OfferResourceGroupsEditor" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="colGroupsPanel" runat="server" />
<asp:Panel ID="GroupsPanel" runat="server" />
<asp:Repeater ID="repGroups" runat="server"><ItemTemplate><asp:HiddenField ID="hdnId" runat="server" Value='<%# Eval("Id") %>' /><asp:HiddenField ID="hdnName" runat="server" Value='<%# Eval("Name") %>' /><asp:CheckBox ID="chkGroup" runat="server" AutoPostBack="true" OnCheckedChanged="chkGroup_OnCheckedChanged" Checked='<%# Eval("Selected") %>' Text='<%# Eval("Name") %>' /></ItemTemplate></asp:Repeater>
