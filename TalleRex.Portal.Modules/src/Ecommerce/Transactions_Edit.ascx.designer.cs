namespace TalleRex.Portal.Ecommerce
{
    public partial class Transactions_Edit
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected CollapsiblePanel secGeneral;
        protected global::System.Web.UI.WebControls.Panel pnlGeneral;
        protected global::TalleRex.Portal.Ecommerce.UserControls.Transaction transaction;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
