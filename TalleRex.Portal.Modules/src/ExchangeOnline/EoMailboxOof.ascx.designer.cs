namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoMailboxOof
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litDisplayName;
        protected global::System.Web.UI.WebControls.Image imgVipUser;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxTabs tabs;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Panel General;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkOooEnabled;
        protected global::System.Web.UI.WebControls.Panel Dates;
        protected global::System.Web.UI.WebControls.Localize locStartDate;
        protected global::System.Web.UI.WebControls.TextBox txtStartDate;
        protected global::System.Web.UI.WebControls.Localize locEndDate;
        protected global::System.Web.UI.WebControls.TextBox txtEndDate;
        protected global::System.Web.UI.WebControls.Panel Messages;
        protected global::System.Web.UI.WebControls.Localize locExternalMessage;
        protected global::TalleRex.Portal.SkinControls.CynedexCKEditor txtExternalMessage;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCopy;
        protected global::System.Web.UI.WebControls.Localize locInternalMessage;
        protected global::TalleRex.Portal.SkinControls.CynedexCKEditor txtInternalMessage;
        protected ItemButtonPanel buttonPanel;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
