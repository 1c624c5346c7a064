<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.BelnetiaImport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleButton ID="updateModal" runat="server" Visible="false" />
<tr:SimpleButton ID="btnImport" runat="server" Text="Import" />
<asp:HiddenField ID="hdUpdateError" runat="server" />
<asp:Localize ID="headerImport" runat="server" />
<asp:GridView ID="gvImport" runat="server" DataKeyNames="SiteId" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="SiteName" HeaderText="Site Name" />
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnModalImport" runat="server" Text="Import" OnClick="btnModalImport_Click" />
<tr:SimpleButton ID="btnModalCancel" runat="server" Text="Cancel" />
