<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.RemoteAdImport" %>
<%@ Register TagPrefix="ajax" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" />
<ajax:ModalPopupExtender ID="Modal" runat="server" />
<asp:Button ID="btnImportUsersFake" runat="server" Visible="false" />
<asp:Panel ID="UsersImportPanel" runat="server" />
<asp:Localize ID="headerImportUsers" runat="server" />
<asp:GridView ID="gvImport" runat="server" DataKeyNames="Id" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="DisplayName" HeaderText="Display Name" />
    <asp:BoundField DataField="UserPrincipalName" HeaderText="User Principal Name" />
  </Columns>
</asp:GridView>
<asp:Button ID="btnModalImport" runat="server" Text="Import" OnClick="btnModalImport_Click" />
<asp:Button ID="btnModalCancel" OnClick="btnModalCancel_OnClick" runat="server" Text="Cancel" />
