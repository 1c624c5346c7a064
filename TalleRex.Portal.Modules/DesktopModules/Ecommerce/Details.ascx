<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Add_Details" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="cpShoppingCart" runat="server" />
<asp:Panel ID="panelCart" runat="server" />
<div id="divCart" runat="server">
<table><tr><td id="cellSpace" runat="server"></td></tr></table>
<asp:Label ID="lblSpace" runat="server" Text="Space" />
<asp:Label ID="lblPrice" runat="server" Text="Price" />
<asp:Label ID="lblQuantity" runat="server" Text="Quantity" />
<asp:Label ID="lblSubtotal" runat="server" Text="Subtotal" />
<asp:Repeater ID="repeaterCart" OnItemDataBound="repeaterCart_OnItemDataBound" OnItemCommand="repeaterCart_OnItemCommand" runat="server"><ItemTemplate><asp:HiddenField ID="hdnPlanId" runat="server" Value='<%# Eval("PlanId") %>' /><%# Eval("Name") %><asp:DropDownList ID="ddlSpace" OnSelectedIndexChanged="ddlSpace_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Name" DataValueField="Id" /><%# Eval("UnitPrice") %><asp:TextBox ID="txtQuantity" runat="server" Text='<%# Eval("Quantity") %>' ReadOnly='<%# Eval("ReadOnly") %>' AutoPostBack="true" OnTextChanged="OnQuantityTextChanged" /><%# Eval("Price") %><asp:LinkButton ID="lnkDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("PlanId") %>' Visible='<%# !(bool)Eval("ReadOnly") %>' Text="Delete" /></ItemTemplate></asp:Repeater>
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotalValue" runat="server" Text="Total Value" />
</div>
<tr:SimpleButton ID="btnProceed" runat="server" Text="Proceed" OnClick="bntProceed_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<div id="div1" runat="server"></div>
<asp:Label ID="lblTerm" runat="server" Text="Term" />
<tr:BootstrapDropDownList ID="ddlTerm" OnSelectedIndexChanged="ddlTerm_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="Name" DataValueField="Id" />
<div id="divAddons" runat="server">
<asp:Repeater ID="repeater1" OnItemDataBound="repeater1_OnItemDataBound" runat="server"><ItemTemplate><%# Eval("Category") %><asp:Repeater ID="repeater2" OnItemDataBound="repeater2_OnItemDataBound" runat="server"><ItemTemplate><asp:Repeater ID="repeater3" OnItemCommand="repeater3_OnItemCommand" runat="server"><ItemTemplate><%# Eval("Name") %><%# Eval("Info") %><asp:LinkButton ID="lnkPurchase" runat="server" CommandName="Purchase" CommandArgument='<%# Eval("PlanId") %>' Text="Add" /></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
</div>
