namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class EcTransaction
    {
        protected global::System.Web.UI.WebControls.Label lblId;
        protected global::System.Web.UI.WebControls.Label lblIdValue;
        protected global::System.Web.UI.WebControls.Label lblAuthCode;
        protected global::System.Web.UI.WebControls.Label lblAuthCodeValue;
        protected global::System.Web.UI.WebControls.Label lblAmount;
        protected global::System.Web.UI.WebControls.Label lblAmountValue;
        protected global::System.Web.UI.WebControls.Label lblResponseReason;
        protected global::System.Web.UI.WebControls.Label lblResponseReasonValue;
        protected global::System.Web.UI.WebControls.Label lblSubmitTime;
        protected global::System.Web.UI.WebControls.Label lblSubmitTimeValue;
        protected global::System.Web.UI.WebControls.Label lblStatus;
        protected global::System.Web.UI.WebControls.Label lblStatusValue;
    }
}
