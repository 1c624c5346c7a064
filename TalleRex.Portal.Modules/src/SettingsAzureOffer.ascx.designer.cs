namespace TalleRex.Portal
{
    public partial class SettingsAzureOffer
    {
        protected global::System.Web.UI.WebControls.GridView gvAzureOffers;
        protected global::TalleRex.Portal.CollapsiblePanel secOffer;
        protected global::System.Web.UI.WebControls.Panel OfferPanel;
        protected global::System.Web.UI.WebControls.HiddenField hdOfferIdBefore;
        protected global::System.Web.UI.WebControls.Label lblOfferId;
        protected global::System.Web.UI.WebControls.TextBox txtOfferId;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireOfferId;
        protected global::System.Web.UI.WebControls.Label lblDisplayName;
        protected global::System.Web.UI.WebControls.TextBox txtDisplayName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireDisplayName;
        protected global::System.Web.UI.WebControls.Label lblOfferUrl;
        protected global::System.Web.UI.WebControls.TextBox txtOfferUrl;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredOfferUrl;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdateOffer;
    }
}
