<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.DistributionListsImport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleButton ID="updateModal" runat="server" Visible="false" />
<tr:SimpleButton ID="btImportFromExchange" runat="server" Text="Import from Exchange" />
<asp:Localize ID="headerImportDistributionLists" runat="server" />
<asp:GridView ID="gvDistributionListsImport" runat="server" DataKeyNames="AccountName" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Display Name"><ItemTemplate><asp:Literal ID="litDisplayName" runat="server" Text='<%# Eval("DisplayName") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="PrimaryEmailAddress" HeaderText="E-mail Address" />
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnModalImportGroups" runat="server" Text="Import Groups" OnClick="btnModalImportGroups_Click" />
<tr:SimpleButton ID="btnModalCancel" runat="server" Text="Cancel" />
