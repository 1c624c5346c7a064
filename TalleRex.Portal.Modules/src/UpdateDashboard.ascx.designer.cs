namespace TalleRex.Portal
{
    public partial class UpdateDashboard
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divUpdateScript;
        protected global::System.Web.UI.UpdatePanel schedulesUpdatePanel;
        protected global::System.Web.UI.WebControls.HiddenField hdnMaintenanceTimerEnabled;
        protected global::System.Web.UI.WebControls.HiddenField hdnTasksTimerEnabled;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Label locLatest;
        protected global::System.Web.UI.WebControls.Label lblLatest;
        protected global::System.Web.UI.WebControls.Label lblDbLatest;
        protected CollapsiblePanel secMode;
        protected global::System.Web.UI.WebControls.Panel panMode;
        protected global::System.Web.UI.WebControls.Label lblModeOff;
        protected global::System.Web.UI.WebControls.Image ImageLoading2;
        protected global::System.Web.UI.WebControls.Label lblModeStarting;
        protected global::System.Web.UI.WebControls.Label lblModeStartingTasks;
        protected global::System.Web.UI.WebControls.Label lblModeOn;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkAutoDisableMode;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSetModeOn;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSetModeOff;
        protected global::System.Web.UI.WebControls.Image ImageLoading;
        protected global::System.Web.UI.WebControls.Label lblUpdateProgress;
        protected global::System.Web.UI.WebControls.Label lblMail;
        protected global::System.Web.UI.WebControls.TextBox txtMail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredEmailValidator;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RequiredRegularExpressionEmailValidator;
        protected global::System.Web.UI.WebControls.Label lblEmailValidMsg;
        protected global::TalleRex.Portal.SkinControls.SimpleButton UpdateNotificationEmails;
        protected global::System.Web.UI.WebControls.Panel panMachines;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpgradeAll;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnForceStop;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSelectAll;
        protected global::System.Web.UI.WebControls.Repeater dlServers;
        protected CollapsiblePanel ScheduleTimeCollapsiblePanel;
        protected global::System.Web.UI.WebControls.Panel ScheduleTimePanel;
        protected global::TalleRex.Portal.ScheduleTaskControls.UpdateDashboardScheduleTime UpdateDashboardScheduleTime;
        protected CollapsiblePanel secLog;
        protected global::System.Web.UI.WebControls.Panel panLog;
        protected global::System.Web.UI.WebControls.Label lblLastLog;
    }
}
