<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountListPopupSingl" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="ajax" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<asp:Panel ID="AddAccountsPanel" runat="server" />
<asp:Label ID="PopupHeader" runat="server" />
<asp:UpdatePanel ID="AddAccountsUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="SearchPanel" runat="server" />
<tr:BootstrapDropDownList ID="ddlSearchColumn" runat="server" />
<asp:TextBox ID="txtSearchValue" runat="server" />
<asp:ImageButton ID="cmdSearch" runat="server" OnClick="cmdSearch_Click" />
<asp:GridView ID="gvPopupAccounts" runat="server" OnRowCommand="gvPopupAccounts_RowCommand" DataKeyNames="Id" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField HeaderText="Display Name"><ItemTemplate><asp:LinkButton ID="cmdSelect" runat="server" CommandName="SelectAccount" CommandArgument='<%# Eval("Id") %>' CausesValidation="false" Text='<%# Eval("DisplayName") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="PrimaryEmailAddress" HeaderText="E-mail Address" />
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnCancelAdd" runat="server" Text="Cancel" />
<tr:SimpleButton ID="btnAddAccountsFake" runat="server" Visible="false" />
<ajax:ModalPopupExtender ID="AddAccountsModal" runat="server" />
