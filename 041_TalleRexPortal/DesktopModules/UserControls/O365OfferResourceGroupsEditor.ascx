<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.O365OfferResourceGroupsEditor" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="colGroupsPanel" runat="server" />
<asp:Panel ID="GroupsPanel" runat="server" />
<asp:Repeater ID="repGroups" runat="server"><ItemTemplate><asp:PlaceHolder ID="hdnName" runat="server" /><asp:PlaceHolder ID="chkGroup" runat="server" /></ItemTemplate></asp:Repeater>
