<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountListPopup" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="ajax" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<asp:Panel ID="AddAccountsPanel" runat="server" />
<asp:Localize ID="headerAddAccounts" runat="server" />
<asp:UpdatePanel ID="AddAccountsUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="SearchPanel" runat="server" />
<tr:BootstrapDropDownList ID="ddlSearchColumn" runat="server" />
<asp:TextBox ID="txtSearchValue" runat="server" />
<asp:ImageButton ID="cmdSearch" runat="server" OnClick="cmdSearch_Click" />
<asp:GridView ID="gvPopupAccounts" runat="server" DataKeyNames="Id" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Display Name"><ItemTemplate><asp:Literal ID="litDisplayName" runat="server" Text='<%# Eval("DisplayName") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="E-mail Address"><ItemTemplate><asp:Literal ID="litPrimaryEmailAddress" runat="server" Text='<%# Eval("PrimaryEmailAddress") %>' /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Button ID="btnAddSelected" runat="server" Text="Add Selected" OnClick="btnAddSelected_Click" />
<asp:Button ID="btnCancelAdd" runat="server" Text="Cancel" />
<asp:Button ID="btnAddAccountsFake" runat="server" Visible="false" />
<ajax:ModalPopupExtender ID="AddAccountsModal" runat="server" />
