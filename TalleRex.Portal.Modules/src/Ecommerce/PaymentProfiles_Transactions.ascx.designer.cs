namespace TalleRex.Portal.Ecommerce
{
    public partial class PaymentProfiles_Transactions
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.Ecommerce.UserControls.PaymentProfileTab paymentProfileTab;
        protected global::System.Web.UI.WebControls.Label lblCaption;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlItemsPerPage;
        protected global::System.Web.UI.WebControls.GridView gvItems;
        protected global::System.Web.UI.WebControls.ObjectDataSource odsItems;
        protected ItemButtonPanel buttonPanel;
    }
}
