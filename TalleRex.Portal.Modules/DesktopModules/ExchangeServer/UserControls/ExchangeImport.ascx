<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.ExchangeImport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleButton ID="updateModal" runat="server" Visible="false" />
<tr:SimpleButton ID="btnImportFromAD" runat="server" Text="Import from AD" />
<asp:HiddenField ID="hdUpdateError" runat="server" />
<asp:Localize ID="headerImportUsers" runat="server" />
<div id="locationPanel" runat="server">
<asp:Localize ID="locLocation" runat="server" Text="Location" />
<uc:LocationSelector ID="locationSelector" runat="server" />
</div>
<asp:Localize ID="locOuFilter" runat="server" Text="Ou Filter" />
<tr:BootstrapDropDownList ID="ddlOuFilter" OnSelectedIndexChanged="ddlOuFilter_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<div id="ServiceLevelRow" runat="server">
<asp:Localize ID="locServiceLevel" runat="server" Text="Service Level" />
<tr:ServiceLevelSelector ID="serviceLevelSelector" runat="server" />
</div>
<asp:GridView ID="gvImport" runat="server" DataKeyNames="AccountName" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="DisplayName" HeaderText="Display Name" />
    <asp:BoundField DataField="PrimaryEmailAddress" HeaderText="E-mail Address" />
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnModalImport" runat="server" Text="Import" OnClick="btnModalImport_Click" />
<tr:SimpleButton ID="btnModalCancel" runat="server" Text="Cancel" />
