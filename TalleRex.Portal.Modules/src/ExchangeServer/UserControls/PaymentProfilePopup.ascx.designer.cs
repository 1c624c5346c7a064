namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class PaymentProfilePopup
    {
        protected global::TalleRex.Portal.SkinControls.SimpleButton updateModal;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnEditProfile;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCreateProfile;
        protected global::System.Web.UI.WebControls.HiddenField hdPaymentProfileId;
        protected global::System.Web.UI.WebControls.HiddenField hdMode;
        protected global::System.Web.UI.WebControls.HiddenField hdProfileUpdateError;
        protected global::System.Web.UI.UpdatePanel panelProfile;
        protected global::System.Web.UI.WebControls.Localize headerEditPaymentProfile;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.Ecommerce.UserControls.PaymentProfile paymentProfile;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalUpdate;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalCancel;
    }
}
