<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Buy" %>
<%@ Register TagPrefix="uc" TagName="ShoppingCartIcon" Src="~/DesktopModules/Ecommerce/UserControls/ShoppingCartIcon.ascx" %>
<asp:DropDownList ID="ddlUserSpaces" runat="server" />
<uc:ShoppingCartIcon ID="ShoppingCartIcon" runat="server" />
<div id="divHostingPlans" runat="server"></div>
<asp:Repeater ID="rep1HostingPlan" runat="server" />
<div id="divAddons" runat="server"></div>
<asp:Repeater ID="rpOptionsCategoryNames" runat="server" />
<asp:UpdatePanel ID="updCategoryNames" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Repeater ID="rpCategoryTabsNames" runat="server" />
<asp:Repeater ID="rpSubcategoryTabsNames" runat="server" />
<asp:UpdatePanel ID="updAddons" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="hdnAddonsCurrentCategory" runat="server" />
<asp:HiddenField ID="hdnAddonsCurrentSubcategory" runat="server" />
<asp:Button ID="btnSelectCategory" runat="server" />
<asp:Button ID="btnSelectSubcategory" runat="server" />
<asp:Repeater ID="rpAddonCards" runat="server" />
