namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_Cancel_Summary
    {
        protected CollapsiblePanel secGeneral;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected System.Web.UI.WebControls.Panel pnlGeneral;
        protected System.Web.UI.WebControls.Label lblCancelAtValue;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divCancelItems;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowSubscription;
        protected System.Web.UI.WebControls.Label lblPlan;
        protected System.Web.UI.WebControls.Label lblPlanName;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowAddons;
        protected System.Web.UI.WebControls.Label lblAddons;
        protected System.Web.UI.WebControls.Label lblAddonsName;
        protected TalleRex.Portal.SkinControls.SimpleButton btnConfirm;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
