<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Cart" %>
<%@ Register TagPrefix="uc" TagName="ShoppingCartIcon" Src="~/DesktopModules/Ecommerce/UserControls/ShoppingCartIcon.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:ShoppingCartIcon ID="ShoppingCartIcon" runat="server" />
<asp:HiddenField ID="hdnOldQty" runat="server" />
<div id="divCart" runat="server"></div>
<table><tr><td id="cellSpace" runat="server"></td></tr></table>
<asp:Label ID="lblSpace" runat="server" Text="Space" />
<table><tr><td id="thMinBillingDate" runat="server"></td></tr></table>
<asp:Label ID="lblMinBilableDate" runat="server" Text="Min Bilable Date" />
<asp:Label ID="lblTerm" runat="server" Text="Term" />
<asp:Label ID="lblSetupFee" runat="server" Text="Setup Fee" />
<asp:Label ID="lblPrice" runat="server" Text="Price" />
<table><tr><td id="cellOldQty" runat="server"></td></tr></table>
<asp:Label ID="lblOldQuantity" runat="server" Text="Old Quantity" />
<asp:Label ID="lblQuantity" runat="server" Text="Quantity" />
<asp:Label ID="lblSubtotal" runat="server" Text="Subtotal" />
<table><tr><td id="cellActions" runat="server"></td></tr></table>
<asp:Repeater ID="repeaterCart" OnItemDataBound="repeaterCart_OnItemDataBound" OnItemCommand="repeaterCart_OnItemCommand" runat="server"><ItemTemplate><asp:DropDownList ID="ddlTerm" OnSelectedIndexChanged="ddlTerm_OnSelectedIndexChanged" AutoPostBack="true" runat="server" /><asp:Label ID="lblTermValue" runat="server" /><asp:TextBox ID="txtOldQuantity" runat="server" /><asp:PlaceHolder ID="minBillingDate" runat="server" /><asp:PlaceHolder ID="tdMinBillingDate" runat="server" /></ItemTemplate></asp:Repeater>
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotalValue" runat="server" Text="Total Value" />
<tr:SimpleButton ID="btnContinueShopping" runat="server" OnClick="btnContinueShopping_Click" />
<tr:SimpleButton ID="btnClearCart" runat="server" OnClick="btnClearCart_Click" />
<tr:SimpleButton ID="btnProceed" runat="server" />
<tr:SimpleButton ID="btnPurchaseDomain" runat="server" OnClick="btnPurchaseDomain_Click" />
