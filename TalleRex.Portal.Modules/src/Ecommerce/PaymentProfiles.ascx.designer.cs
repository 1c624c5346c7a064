namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.Ecommerce.UserControls.ShoppingCartIcon ShoppingCartIcon;
        protected global::TalleRex.Portal.Ecommerce.UserControls.SubscriptionsBriefInfo briefInfo;
        protected global::TalleRex.Portal.Ecommerce.UserControls.GeneralTab tabs;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;
        protected global::System.Web.UI.WebControls.GridView gvItems;
    }
}
