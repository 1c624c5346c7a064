<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Add_Details" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="cpShoppingCart" runat="server" />
<asp:Panel ID="panelCart" runat="server" />
<div id="divCart" runat="server"></div>
<table><tr><td id="cellSpace" runat="server"></td></tr></table>
<asp:Label ID="lblSpace" runat="server" Text="Space" />
<asp:Label ID="lblPrice" runat="server" Text="Price" />
<asp:Label ID="lblQuantity" runat="server" Text="Quantity" />
<asp:Label ID="lblSubtotal" runat="server" Text="Subtotal" />
<asp:Repeater ID="repeaterCart" runat="server" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotalValue" runat="server" Text="Total Value" />
<tr:SimpleButton ID="btnProceed" runat="server" />
<tr:SimpleButton ID="btnCancel" runat="server" OnClick="btnCancel_Click" />
<div id="div1" runat="server"></div>
<asp:Label ID="lblTerm" runat="server" Text="Term" />
<tr:BootstrapDropDownList ID="ddlTerm" runat="server" />
<div id="divAddons" runat="server"></div>
<asp:Repeater ID="repeater1" runat="server" />
