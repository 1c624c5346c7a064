<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.Office365.O365UsersImport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleButton ID="updateModal" runat="server" Visible="false" />
<tr:SimpleButton ID="btImportFromAAD" runat="server" Text="Import from AAD" OnClientClick="__doPostBack('', 'import_users_from_aad'); return false;" />
<tr:SimpleButton ID="btCancelImportFromAADPending" OnClick="btCancelImportFromAADPending_OnClick" runat="server" Text="Cancel Import" />
<asp:HiddenField ID="hdUpdateError" runat="server" />
<asp:Localize ID="headerImportO365Users" runat="server" />
<div id="locationPanel" runat="server">
<asp:Localize ID="locLocation" runat="server" Text="Location" />
<uc:LocationSelector ID="locationSelector" runat="server" />
</div>
<div id="ServiceLevelo365Row" runat="server">
<asp:Localize ID="locServiceLevel" runat="server" Text="Service Level" />
<tr:ServiceLevelSelector ID="serviceLevelSelector" runat="server" />
</div>
<asp:GridView ID="gvO365UsersImport" runat="server" DataKeyNames="UserPrincipalName" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" Visible='<%# AbleForCheck((string)Eval("AlternateEmailAddress")) %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Display Name"><ItemTemplate><asp:Literal ID="litDisplayName" runat="server" Text='<%# Eval("DisplayName") %>' /><%# ExternalAddresses((string)Eval("AlternateEmailAddress")) %><asp:HiddenField ID="hdnCountry" runat="server" Value='<%# Eval("Country") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="UserPrincipalName" HeaderText="User Principal Name" />
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnModalImportUsers" runat="server" Text="Import Users" OnClick="btnModalImportUsers_Click" />
<tr:SimpleButton ID="btnModalCancel" runat="server" Text="Cancel" />
