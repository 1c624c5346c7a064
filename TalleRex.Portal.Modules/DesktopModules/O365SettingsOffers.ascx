<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.O365SettingsOffers" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="O365PricesEditorControl" Src="~/DesktopModules/UserControls/O365OfferPricesEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="O365OfferResourceGroupsEditor" Src="~/DesktopModules/UserControls/O365OfferResourceGroupsEditor.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:UpdatePanel ID="OfferPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<input type="hidden" id="offerForEdit" runat="server" />
<asp:Label ID="lblOfferId" runat="server" Text="Offer Id" />
<asp:TextBox ID="txtOfferId" runat="server" />
<asp:RequiredFieldValidator ID="valRequireOfferId" runat="server" ControlToValidate="txtOfferId" ErrorMessage="Enter the offer ID" />
<asp:Label ID="lblDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireDisplayName" runat="server" ControlToValidate="txtDisplayName" ErrorMessage="Enter the display name" />
<asp:Label ID="lblLicenseAgreementType" runat="server" Text="License Agreement Type" />
<tr:BootstrapDropDownList ID="ddlLicenseAgreementType" runat="server" />
<asp:Label ID="lblOfferUrl" runat="server" Text="Offer Url" />
<asp:TextBox ID="txtOfferUrl" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredOfferUrl" runat="server" ControlToValidate="txtOfferUrl" ErrorMessage="Enter the offer URL" />
<asp:Label ID="lblIsAddon" runat="server" Text="Is Addon" />
<tr:SimpleCheckBox ID="chkIsAddon" runat="server" />
<asp:Label ID="lblUnitType" runat="server" Text="Unit Type" />
<asp:TextBox ID="txtUnitType" runat="server" />
<uc:O365PricesEditorControl ID="priceControl" runat="server" />
<uc:O365OfferResourceGroupsEditor ID="resourceGroupsEditor" runat="server" />
<tr:SettingsList ID="SettingsList" runat="server" />
<tr:SimpleButton ID="btnEditOk" OnClick="btnEditOk_OnClick" runat="server" Text="OK" />
<tr:SimpleButton ID="btnEditCancel" runat="server" Text="Cancel" />
<asp:Localize ID="headerUpgradePanel" runat="server" />
<asp:UpdatePanel ID="UpgradeOfferPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<input type="hidden" id="offerhidden" runat="server" />
<asp:GridView ID="gvUpgradeOffers" runat="server" DataKeyNames="OfferId" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" Checked='<%# Eval("IsSelected") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="DisplayName" HeaderText="Offer" />
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnUpgradeOk" OnClick="btnUpgradeOk_OnClick" runat="server" Text="OK" />
<tr:SimpleButton ID="btnUpgradeCancel" runat="server" Text="Cancel" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:SimpleButton ID="btnAddOffer" runat="server" Text="Add Offer" />
<tr:CollapsiblePanel ID="colOfferImport" runat="server" />
<asp:Panel ID="OffersImportPanel" runat="server" />
<asp:FileUpload ID="offerImportFile" runat="server" />
<tr:SimpleButton ID="offerImportFile1" runat="server" Visible="false" />
<tr:SimpleButton ID="btnImport" OnClick="btnImport_OnClick" runat="server" Text="Import" />
<uc:CynedexDataTable ID="Offers" runat="server" OnRowCommand="OnRowCommand" ApiUrl="/api/settings/o365settings">
  <cdt:Column ID="ColumnEdit" />
  <cdt:Column ID="ColumnDisplayName" DisplayName="Display Name" />
  <cdt:Column ID="ColumnOfferUrl" DisplayName="Offer Url" />
  <cdt:Column ID="ColumnIsAddon" DisplayName="Is Addon" />
  <cdt:Column ID="ColumnUnitType" DisplayName="Unit Type" />
  <cdt:Column ID="ColumnAvailable" DisplayName="Available for Purchase" />
  <cdt:Column ID="ColumnServices" DisplayName="Services" />
  <cdt:Column ID="ColumnUpgrade" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<script type="text/javascript">
    // The offers table's edit, upgrade and delete links: posted back to the panels and the "delete" target that Page_Load reads.
    function EditOffer(offerId) { __doPostBack('<%= OfferPanel.ID %>', offerId); }
    function UpgradeOffer(offerId) { __doPostBack('<%= UpgradeOfferPanel.ID %>', offerId); }
    function DeleteOffer(offerId) { __doPostBack('delete', offerId); }
</script>
