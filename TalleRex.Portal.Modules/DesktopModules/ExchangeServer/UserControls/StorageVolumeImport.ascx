<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.StorageVolumeImport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleButton ID="updateModal" runat="server" Visible="false" />
<tr:SimpleButton ID="btnImport" runat="server" Text="Import" />
<asp:HiddenField ID="hdUpdateError" runat="server" />
<asp:Localize ID="headerImportVolumes" runat="server" />
<asp:Localize ID="locService" runat="server" Text="Service" />
<tr:BootstrapDropDownList ID="ddlStorageService" OnSelectedIndexChanged="ddlStorageService_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<asp:GridView ID="gvVolumes" runat="server" DataKeyNames="FriendlyName" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="FriendlyName" HeaderText="Name" />
    <asp:BoundField DataField="Path" HeaderText="Path" />
    <asp:BoundField DataField="Size" HeaderText="Size" />
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnModalImport" runat="server" Text="Import" OnClick="btnModalImport_Click" />
<tr:SimpleButton ID="btnModalCancel" runat="server" Text="Cancel" />
