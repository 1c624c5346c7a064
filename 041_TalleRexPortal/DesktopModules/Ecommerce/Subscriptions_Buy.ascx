<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Buy" %>
<%@ Register TagPrefix="uc" TagName="ShoppingCartIcon" Src="~/DesktopModules/Ecommerce/UserControls/ShoppingCartIcon.ascx" %>
<asp:DropDownList ID="ddlUserSpaces" OnSelectedIndexChanged="ddlUserSpaces_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="PackageName" DataValueField="PackageId" />
<uc:ShoppingCartIcon ID="ShoppingCartIcon" runat="server" />
<div id="divHostingPlans" runat="server">
<asp:Repeater ID="rep1HostingPlan" OnItemDataBound="rep1HostingPlan_OnItemDataBound" runat="server"><ItemTemplate><asp:Repeater ID="rep2HostingPlan" OnItemDataBound="rep2HostingPlan_OnItemDataBound" runat="server"><ItemTemplate><asp:Repeater ID="rep3HostingPlan" OnItemCommand="rep3HostingPlan_OnItemCommand" runat="server"><ItemTemplate><%# Eval("Name") %><%# Eval("Price") %><asp:LinkButton ID="lnkPurchase" runat="server" CommandName="Purchase" CommandArgument='<%# Eval("PlanId") %>' Enabled='<%# Eval("Enabled") %>' Text="Purchase" /></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
</div>
<div id="divAddons" runat="server">
<asp:Repeater ID="rpOptionsCategoryNames" runat="server" />
<asp:UpdatePanel ID="updCategoryNames" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Repeater ID="rpCategoryTabsNames" runat="server" />
<asp:Repeater ID="rpSubcategoryTabsNames" runat="server" />
<asp:UpdatePanel ID="updAddons" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="hdnAddonsCurrentCategory" runat="server" />
<asp:HiddenField ID="hdnAddonsCurrentSubcategory" runat="server" />
<asp:Button ID="btnSelectCategory" OnClick="btnSelectCategory_OnClick" runat="server" Text="Select Category" />
<asp:Button ID="btnSelectSubcategory" OnClick="btnSelectSubcategory_OnClick" runat="server" Text="Select Subcategory" />
<asp:Repeater ID="rpAddonCards" OnItemDataBound="rpAddonCards_OnItemDataBound" runat="server"><ItemTemplate><asp:Repeater ID="rp3" OnItemCommand="rp3_Addons_OnItemCommand" runat="server"><ItemTemplate><asp:HiddenField ID="hdnPlanId" runat="server" Value='<%# Eval("PlanId") %>' /><%# Eval("Name") %><%# Eval("Price") %><asp:DropDownList ID="ddlTerm" runat="server" DataSource='<%# Eval("Prices") %>' DataTextField="Name" DataValueField="PriceId" /><asp:LinkButton ID="lnkPurchase" runat="server" CommandName="Purchase" CommandArgument='<%# Eval("PlanId") %>' Enabled='<%# Eval("Enabled") %>' Text="Purchase" /></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
</div>
