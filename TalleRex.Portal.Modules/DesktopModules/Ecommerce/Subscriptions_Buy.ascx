<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Buy" %>
<%@ Register TagPrefix="uc" TagName="ShoppingCartIcon" Src="~/DesktopModules/Ecommerce/UserControls/ShoppingCartIcon.ascx" %>
<asp:DropDownList ID="ddlUserSpaces" OnSelectedIndexChanged="ddlUserSpaces_OnSelectedIndexChanged" AutoPostBack="true" runat="server" DataTextField="PackageName" DataValueField="PackageId" Visible='<%# HasSelectedUserMultipleSpaces() %>' />
<uc:ShoppingCartIcon ID="ShoppingCartIcon" runat="server" />
<div id="divHostingPlans" runat="server">
<asp:Repeater ID="rep1HostingPlan" OnItemDataBound="rep1HostingPlan_OnItemDataBound" runat="server"><ItemTemplate><asp:Repeater ID="rep2HostingPlan" OnItemDataBound="rep2HostingPlan_OnItemDataBound" runat="server"><ItemTemplate><asp:Repeater ID="rep3HostingPlan" OnItemCommand="rep3HostingPlan_OnItemCommand" runat="server"><ItemTemplate><%# Eval("Name") %><%# Eval("Price") %><asp:LinkButton ID="lnkPurchase" runat="server" CommandName="Purchase" CommandArgument='<%# Eval("PlanId") %>' Enabled='<%# Eval("Enabled") %>' Text="Purchase" /></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
</div>
<div id="divAddons" runat="server">
<select onchange="return selectAddonsCategory(this.value);">
<asp:Repeater ID="rpOptionsCategoryNames" runat="server"><ItemTemplate><option value='<%# Eval("CategoryName") %>'><%# Eval("CategoryName") %> (<%# Eval("ProductsCount") %>)</option></ItemTemplate></asp:Repeater>
</select>
<asp:UpdatePanel ID="updCategoryNames" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<ul class="nav nav-tabs">
<asp:Repeater ID="rpCategoryTabsNames" runat="server"><ItemTemplate><li><a href="#" data-name='<%# Eval("CategoryName") %>' onclick="return selectAddonsCategory(this.getAttribute('data-name'));"><%# Eval("CategoryName") %> (<%# Eval("ProductsCount") %>)</a></li></ItemTemplate></asp:Repeater>
</ul>
<ul class="nav nav-tabs">
<asp:Repeater ID="rpSubcategoryTabsNames" runat="server"><ItemTemplate><li><a href="#" data-name='<%# Eval("CategoryName") %>' onclick="return selectAddonsSubcategory(this.getAttribute('data-name'));"><%# Eval("CategoryName") %> (<%# Eval("ProductsCount") %>)</a></li></ItemTemplate></asp:Repeater>
</ul>
<asp:UpdatePanel ID="updAddons" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="hdnAddonsCurrentCategory" runat="server" />
<asp:HiddenField ID="hdnAddonsCurrentSubcategory" runat="server" />
<asp:Button ID="btnSelectCategory" OnClick="btnSelectCategory_OnClick" runat="server" Text="Select Category" />
<asp:Button ID="btnSelectSubcategory" OnClick="btnSelectSubcategory_OnClick" runat="server" Text="Select Subcategory" />
<asp:Repeater ID="rpAddonCards" OnItemDataBound="rpAddonCards_OnItemDataBound" runat="server"><ItemTemplate><asp:Repeater ID="rp3" OnItemCommand="rp3_Addons_OnItemCommand" runat="server"><ItemTemplate><asp:HiddenField ID="hdnPlanId" runat="server" Value='<%# Eval("PlanId") %>' /><%# Eval("Name") %><%# Eval("Price") %><asp:DropDownList ID="ddlTerm" runat="server" DataSource='<%# Eval("Prices") %>' DataTextField="Name" DataValueField="PriceId" /><asp:TextBox ID="txtQuantity" runat="server" OnTextChanged="OnQuantityTextChanged" AutoPostBack="true" Visible='<%# Eval("IsInCart") %>' /><asp:LinkButton ID="lnkPurchase" runat="server" CommandName="Purchase" CommandArgument='<%# Eval("PlanId") %>' Enabled='<%# Eval("Enabled") %>' Text="Purchase" /></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater>
</div>
<script type="text/javascript">
    // The add-on category tabs and choices: the name goes where btnSelectCategory_OnClick and btnSelectSubcategory_OnClick
    // read it, and the button posts.
    function selectAddonsCategory(name) {
        document.getElementById('<%= hdnAddonsCurrentCategory.ClientID %>').value = name;
        document.getElementById('<%= btnSelectCategory.ClientID %>').click();
        return false;
    }
    function selectAddonsSubcategory(name) {
        document.getElementById('<%= hdnAddonsCurrentSubcategory.ClientID %>').value = name;
        document.getElementById('<%= btnSelectSubcategory.ClientID %>').click();
        return false;
    }
</script>
