namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeCreateJournalRule
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.WebControls.Localize locTitle;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected System.Web.UI.WebControls.Localize locDisplayName;
        protected System.Web.UI.WebControls.TextBox txtDisplayName;
        protected System.Web.UI.WebControls.RequiredFieldValidator valRequireDisplayName;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCreate;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
