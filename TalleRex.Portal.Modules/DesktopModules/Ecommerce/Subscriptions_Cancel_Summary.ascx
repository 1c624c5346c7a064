<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Cancel_Summary" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:Label ID="lblCancelAtValue" runat="server" Text="Cancel At Value" />
<div id="divCancelItems" runat="server"></div>
<table><tr id="rowSubscription" runat="server"><td>
<asp:Label ID="lblPlan" runat="server" Text="Plan" />
</td><td>
<asp:Label ID="lblPlanName" runat="server" Text="Plan Name" />
</td></tr></table>
<table><tr id="rowAddons" runat="server"><td>
<asp:Label ID="lblAddons" runat="server" Text="Addons" />
</td><td>
<asp:Label ID="lblAddonsName" runat="server" Text="Addons Name" />
</td></tr></table>
<tr:SimpleButton ID="btnConfirm" runat="server" Text="Confirm" OnClick="btnConfirm_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
