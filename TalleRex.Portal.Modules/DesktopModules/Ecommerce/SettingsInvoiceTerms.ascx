<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.SettingsInvoiceTerms" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:GridView ID="gvItems" runat="server" AutoGenerateColumns="false" DataKeyNames="TermId" OnRowCommand="gvItems_RowCommand" CssClass="table">
  <Columns>
    <asp:TemplateField HeaderText="Default"><ItemTemplate><input type="radio" name="DefaultTerm" value='<%# Eval("TermId") %>' <%# (bool)Eval("IsDefault") ? "checked=\"checked\"" : "" %> /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="TermName" HeaderText="Name" />
    <asp:BoundField DataField="TermDays" HeaderText="Days" />
    <asp:TemplateField><ItemTemplate>
      <asp:LinkButton ID="cmdEdit" runat="server" CommandName="EditItem" CommandArgument='<%# Eval("TermId") %>' Text="Edit" />
      <asp:LinkButton ID="cmdDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("TermId") %>' Text="Delete" />
    </ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Button ID="btnSetDefaultTerm" runat="server" Text="Set default term" OnClick="btnSetDefaultTerm_Click" CssClass="btn btn-default" />
<div class="form-group"><label>Name</label> <asp:TextBox ID="txtInvoiceTermName" runat="server" CssClass="form-control" /></div>
<div class="form-group"><label>Days</label> <asp:TextBox ID="txtInvoiceTermDays" runat="server" CssClass="form-control" /></div>
<asp:Button ID="btnAddInvoiceTerm" runat="server" Text="Add" OnClick="btnAddInvoiceTerm_Click" CssClass="btn btn-success" />
<asp:Button ID="btnUpdateInvoiceTerm" runat="server" Text="Update" OnClick="btnUpdateInvoiceTerm_Click" Enabled="false" CssClass="btn btn-primary" />
