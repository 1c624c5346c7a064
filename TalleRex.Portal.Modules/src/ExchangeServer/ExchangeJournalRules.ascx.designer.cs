namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeJournalRules
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected System.Web.UI.WebControls.Localize Localize1;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
        protected TalleRex.Portal.SkinControls.SimpleButton Button1;
        protected System.Web.UI.WebControls.Localize locQuota;
        protected QuotaViewer listsQuota;
    }
}
