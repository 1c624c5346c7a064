<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.ProductSelectorField" %>
<asp:UpdatePanel ID="updPanelProductSelector" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:ListBox ID="ddlProduct" runat="server" CssClass="chosen-select" OnSelectedIndexChanged="ddlProduct_SelectedIndexChanged" AutoPostBack="true" />
