namespace TalleRex.Portal
{
    public partial class SettingsO365Offers
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.GridView gvO365Offers;

        protected CollapsiblePanel secOffer;

        protected global::System.Web.UI.WebControls.Panel OfferPanel;

        protected global::System.Web.UI.WebControls.Label lblOfferId;

        protected global::System.Web.UI.WebControls.TextBox txtOfferId;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireOfferId;

        protected global::System.Web.UI.WebControls.Label lblDisplayName;

        protected global::System.Web.UI.WebControls.TextBox txtDisplayName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireDisplayName;

        protected global::System.Web.UI.WebControls.Label lblLicenseAgreementType;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlLicenseAgreementType;

        protected global::System.Web.UI.WebControls.Label lblOfferUrl;

        protected global::System.Web.UI.WebControls.TextBox txtOfferUrl;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredOfferUrl;

        protected global::TalleRex.Portal.UserControls.O365PricesEditorControl priceControl;

        protected global::TalleRex.Portal.UserControls.O365OfferResourceGroupsEditor resourceGroupsEditor;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddOffer;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdateOffer;

        protected CollapsiblePanel colOfferImport;

        protected global::System.Web.UI.WebControls.Panel OffersImportPanel;

        protected global::System.Web.UI.WebControls.FileUpload offerImportFile;

        protected global::System.Web.UI.WebControls.Panel OfferUpgradePanel;

        protected global::System.Web.UI.WebControls.Localize headerUpgradePanel;

        protected global::System.Web.UI.WebControls.GridView gvUpgradeOffers;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnOkUpgradeTo;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancelUpgradeTo;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpgradeOffersFake;

        protected global::AjaxControlToolkit.ModalPopupExtender UpgradeOffersModal;
    }
}
