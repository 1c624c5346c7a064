<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.O365PricesEditorControl" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Panel ID="pnlButtons" runat="server">
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
</asp:Panel>
<asp:GridView ID="gvPrices" runat="server" DataKeyNames="Id" OnRowCommand="gvPrices_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField HeaderText="Currency"><ItemTemplate><asp:Literal ID="litCurrency" runat="server" Text='<%# Eval("Currency") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="List Price"><ItemTemplate><asp:Literal ID="litListPrice" runat="server" Text='<%# Eval("ListPrice") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="ERP Price"><ItemTemplate><asp:Literal ID="litErpPrice" runat="server" Text='<%# Eval("ErpPrice") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="lnkEdit" runat="server" CommandName="EditItem" CommandArgument='<%# Eval("Id") %>' Text="Edit" /><asp:LinkButton ID="lnkDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Id") %>' Text="Delete" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Panel ID="pnlEdit" runat="server">
<asp:Label ID="lblPrice" runat="server" Text="Price" />
<asp:Label ID="lblCurrency" runat="server" Text="Currency" />
<asp:TextBox ID="txtCurrency" runat="server" />
<asp:Label ID="lblListPrice" runat="server" Text="List Price" />
<asp:TextBox ID="txtListPrice" runat="server" />
<asp:Label ID="lblErpPrice" runat="server" Text="Erp Price" />
<asp:TextBox ID="txtErpPrice" runat="server" />
<tr:SimpleButton ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
</asp:Panel>
