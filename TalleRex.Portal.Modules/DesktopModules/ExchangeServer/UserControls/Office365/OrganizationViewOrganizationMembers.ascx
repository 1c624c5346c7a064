<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.Office365.O365GroupsImport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<tr:SimpleButton ID="updateModal" runat="server" Visible="false" />
<tr:SimpleButton ID="btImportFromAAD" runat="server" Text="Import from AAD" />
<asp:Localize ID="headerImportO365Groups" runat="server" />
<div id="locationPanel" runat="server">
<asp:Localize ID="locLocation" runat="server" Text="Location" />
<uc:LocationSelector ID="locationSelector" runat="server" />
</div>
<asp:GridView ID="gvO365GroupsImport" runat="server" DataKeyNames="AccountName" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Display Name"><ItemTemplate><asp:Literal ID="litDisplayName" runat="server" Text='<%# Eval("DisplayName") %>' /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnModalImportGroups" runat="server" Text="Import Groups" OnClick="btnModalImportGroups_Click" />
<tr:SimpleButton ID="btnModalCancel" runat="server" Text="Cancel" />
