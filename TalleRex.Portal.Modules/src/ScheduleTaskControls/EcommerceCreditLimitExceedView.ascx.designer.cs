namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class EcommerceCreditLimitExceedView
    {
        protected global::System.Web.UI.WebControls.Label lblSendToAdmin;
        protected global::System.Web.UI.WebControls.CheckBox chkSendToAdmin;
        protected global::System.Web.UI.WebControls.Label lblEmail;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
    }
}
