namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class RunSendReportTask
    {
        protected global::System.Web.UI.UpdatePanel updPanel;
        protected global::System.Web.UI.WebControls.HiddenField itemIdOfOrg;
        protected global::System.Web.UI.WebControls.HiddenField organizationId;
        protected global::System.Web.UI.WebControls.HiddenField organizationPackageId;
        protected global::System.Web.UI.WebControls.HiddenField scheduleId;
        protected global::System.Web.UI.WebControls.Panel panelSendNow;
        protected global::System.Web.UI.WebControls.Label lblMail;
        protected global::System.Web.UI.WebControls.TextBox txtMail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredEmailValidator;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSendNow;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbEnableSchedule;
        protected global::System.Web.UI.WebControls.Panel panelSchedule;
        protected global::System.Web.UI.WebControls.Label lblMailForSchedule;
        protected global::System.Web.UI.WebControls.TextBox txtMailForSchedule;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Label lblSchedule;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlSchedule;
        protected global::System.Web.UI.WebControls.Label lblStartTime;
        protected global::TalleRex.Portal.ScheduleTime timeStartTime;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tblWeekly;
        protected global::System.Web.UI.WebControls.Label lblWeekDay;
        protected global::System.Web.UI.WebControls.TextBox txtWeekDay;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::System.Web.UI.WebControls.RangeValidator RangeValidatorWeekDay;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tblMonthly;
        protected global::System.Web.UI.WebControls.Label lblMonthDay;
        protected global::System.Web.UI.WebControls.TextBox txtMonthDay;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected global::System.Web.UI.WebControls.Label lblMaxExecutionTime;
        protected global::TalleRex.Portal.ScheduleInterval intMaxExecutionTime;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSaveSchedule;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
