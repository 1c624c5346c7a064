<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.AddonPrices" %>
<%@ Register TagPrefix="uc" TagName="ProductSelectorField" Src="~/DesktopModules/Ecommerce/UserControls/ProductSelectorField.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="updPanelAddonPrices" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:ProductSelectorField ID="productSelectorField" runat="server" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<asp:GridView ID="gvProducts" runat="server" DataKeyNames="PlanId" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Name"><ItemTemplate><asp:Literal ID="litName" runat="server" Text='<%# Eval("Name") %>' /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
