namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class AzureBudgetSuspendView
    {
        protected global::System.Web.UI.WebControls.Label lblCustomer;
        protected global::System.Web.UI.WebControls.TextBox txtCustomerItemId;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlCustomerItemId;
        protected global::System.Web.UI.WebControls.Label lblSendToAdmin;
        protected global::System.Web.UI.WebControls.CheckBox chkSendToAdmin;
        protected global::System.Web.UI.WebControls.Label lblEmail;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
    }
}
