<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsO365Offers" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="O365PricesEditorControl" Src="~/DesktopModules/UserControls/O365OfferPricesEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="O365OfferResourceGroupsEditor" Src="~/DesktopModules/UserControls/O365OfferResourceGroupsEditor.ascx" %>
<%@ Register TagPrefix="ajax" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:GridView ID="gvO365Offers" runat="server" OnRowCommand="gvO365Offers_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:BoundField DataField="DisplayName" HeaderText="Display Name" />
    <asp:BoundField DataField="OfferId" HeaderText="Offer Id" />
    <asp:BoundField DataField="LicenseAgreementType" HeaderText="License Agreement Type" />
    <asp:TemplateField><ItemTemplate>
      <asp:LinkButton ID="cmdEdit" runat="server" CommandName="EditItem" CommandArgument='<%# Eval("OfferId") %>' CausesValidation="false" Text="Edit" />
      <asp:LinkButton ID="cmdUpgradeTo" runat="server" CommandName="UpgradeTo" CommandArgument='<%# Eval("OfferId") %>' CausesValidation="false" Text="Upgrade To" />
      <asp:LinkButton ID="cmdDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("OfferId") %>' CausesValidation="false" Text="Delete" />
    </ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:CollapsiblePanel ID="secOffer" runat="server" />
<asp:Panel ID="OfferPanel" runat="server" />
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
<uc:O365PricesEditorControl ID="priceControl" runat="server" />
<uc:O365OfferResourceGroupsEditor ID="resourceGroupsEditor" runat="server" />
<tr:SimpleButton ID="btnAddOffer" runat="server" Text="Add Offer" OnClick="btnAddOffer_Click" />
<tr:SimpleButton ID="btnUpdateOffer" runat="server" Text="Update Offer" OnClick="btnUpdateOffer_Click" />
<tr:CollapsiblePanel ID="colOfferImport" runat="server" />
<asp:Panel ID="OffersImportPanel" runat="server" />
<asp:FileUpload ID="offerImportFile" runat="server" />
<asp:Panel ID="OfferUpgradePanel" runat="server" />
<asp:Localize ID="headerUpgradePanel" runat="server" />
<asp:GridView ID="gvUpgradeOffers" runat="server" DataKeyNames="OfferId" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" Checked='<%# Eval("Selected") %>' /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="DisplayName" HeaderText="Offer" />
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnOkUpgradeTo" runat="server" Text="OK" OnClick="btnOkUpgradeTo_Click" />
<tr:SimpleButton ID="btnCancelUpgradeTo" runat="server" Text="Cancel" />
<tr:SimpleButton ID="btnUpgradeOffersFake" runat="server" Visible="false" />
<ajax:ModalPopupExtender ID="UpgradeOffersModal" runat="server" />
