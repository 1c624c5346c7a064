<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Cart" %>
<%@ Register TagPrefix="uc" TagName="ShoppingCartIcon" Src="~/DesktopModules/Ecommerce/UserControls/ShoppingCartIcon.ascx" %>
<%@ Register TagPrefix="uc" TagName="CalendarJQueryUi" Src="~/DesktopModules/CalendarJQueryUi.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:ShoppingCartIcon ID="ShoppingCartIcon" runat="server" />
<asp:HiddenField ID="hdnOldQty" runat="server" />
<div id="divCart" runat="server">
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
<asp:Repeater ID="repeaterCart" OnItemDataBound="repeaterCart_OnItemDataBound" OnItemCommand="repeaterCart_OnItemCommand" runat="server"><ItemTemplate><asp:HiddenField ID="hdnPlanId" runat="server" Value='<%# Eval("PlanId") %>' /><%# Eval("TotalHeader") %><asp:DropDownList ID="ddlSpace" runat="server" DataTextField="name" DataValueField="id" AutoPostBack="true" OnSelectedIndexChanged="ddlSpace_OnSelectedIndexChanged" /><div id="tdMinBillingDate" runat="server"><uc:CalendarJQueryUi ID="minBillingDate" runat="server" /><asp:CustomValidator ID="dateValidator" runat="server" ValidationGroup="billingDates" OnServerValidate="dateValidator_OnServerValidate" Text="*" ErrorMessage="The minimum billing date must not be later than today" /></div><asp:DropDownList ID="ddlTerm" OnSelectedIndexChanged="ddlTerm_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="name" DataValueField="id" /><asp:Label ID="lblTermValue" runat="server" Visible="false" /><div id="divSetupFeeReadonly" runat="server"><%# Eval("SetupFee") %><asp:LinkButton ID="linkOverrideSetupFee" runat="server" OnClick="linkOverrideSetupFee_OnClick" Text="Override" Visible='<%# SetupFeeOverrideAlloved %>' /></div><div id="divSetupFeeOverrideEditable" runat="server" visible="false"><asp:TextBox ID="txtOverridenSetupFee" runat="server" Text='<%# Eval("Total") %>' /><asp:LinkButton ID="linkOverridenSetupFeeOk" runat="server" OnClick="linkOverridenSetupFeeOk_OnClick" Text="OK" /><asp:LinkButton ID="linkOverridenSetupReset" runat="server" OnClick="linkOverridenSetupReset_OnClick" Text="Reset" /><asp:LinkButton ID="linkOverridenSetupCancel" runat="server" OnClick="linkOverridenSetupCancel_OnClick" Text="Cancel" /></div><div id="divPriceReadonly" runat="server"><%# Eval("UnitPrice") %><asp:LinkButton ID="linkOverridePrice" runat="server" OnClick="linkOverridePrice_OnClick" Text="Override" Visible='<%# PriceOverrideAllowed %>' /></div><div id="divPriceEditable" runat="server" visible="false"><asp:TextBox ID="txtOverriddenPrice" runat="server" Text='<%# Eval("UnitPriceVal") %>' /><asp:LinkButton ID="linkOverridePriceOk" runat="server" OnClick="linkOverridePriceOk_OnClick" Text="OK" /><asp:LinkButton ID="linkOverridePriceReset" runat="server" OnClick="linkOverridePriceReset_OnClick" Text="Reset" /><asp:LinkButton ID="linkOverridePriceCancel" runat="server" OnClick="linkOverridePriceCancel_OnClick" Text="Cancel" /></div><asp:TextBox ID="txtOldQuantity" runat="server" ReadOnly="true" /><asp:TextBox ID="txtQuantity" runat="server" Text='<%# Eval("Quantity") %>' Enabled='<%# !(bool)Eval("ReadOnly") %>' AutoPostBack="true" OnTextChanged="OnQuantityTextChanged" /><%# Eval("SubtotalVal") %><asp:LinkButton ID="lnkDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("PlanId") %>' Visible='<%# Eval("AllowDelete") %>' Text="Delete" /></ItemTemplate></asp:Repeater>
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotalValue" runat="server" Text="Total Value" />
</div>
<tr:SimpleButton ID="btnContinueShopping" runat="server" Text="Continue Shopping" OnClick="btnContinueShopping_Click" />
<tr:SimpleButton ID="btnClearCart" runat="server" Text="Clear Cart" OnClick="btnClearCart_Click" />
<tr:SimpleButton ID="btnProceed" runat="server" Text="Proceed" OnClick="bntProceed_Click" />
<tr:SimpleButton ID="btnPurchaseDomain" runat="server" Text="Purchase Domain" OnClick="btnPurchaseDomain_Click" />

