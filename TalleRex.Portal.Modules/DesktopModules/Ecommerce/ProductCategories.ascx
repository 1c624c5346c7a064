<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.ProductCategories" %>
<asp:Button ID="btnAdd" runat="server" Text="Add category" OnClick="btnAdd_Click" CssClass="btn btn-success" />
<asp:GridView ID="gvItems" runat="server" AutoGenerateColumns="false" OnRowCommand="gvItems_RowCommand" CssClass="table">
  <Columns>
    <asp:TemplateField HeaderText="Name"><ItemTemplate><a href='<%# ResolveUrl(GetDisplayUrl(Eval("Id").ToString())) %>'><%# Eval("Name") %></a></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="Description" HeaderText="Description" />
    <asp:BoundField DataField="ParentName" HeaderText="Parent" />
    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="cmdDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Id") %>' Text="Delete" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
