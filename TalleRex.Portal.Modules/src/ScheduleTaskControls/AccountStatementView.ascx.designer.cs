namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class AccountStatementView
    {
        protected global::System.Web.UI.WebControls.Label lblSendToAdmin;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSendToAdmin;
        protected global::System.Web.UI.WebControls.Label lblEmail;
        protected global::System.Web.UI.WebControls.TextBox txtEmails;
    }
}
