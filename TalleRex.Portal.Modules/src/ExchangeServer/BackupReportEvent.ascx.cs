/*
 * Shows one backup report event through either the job or the VM detail control, choosing by the
 * reportType query value. Its cancel button returns to the report list with the same report type
 * and customer. The link builder in BackupReport supplies these query values.
 */
using System;
using System.Web;
using System.Web.UI;

using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using TalleRex.Providers;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public class BackupReportEvent : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected HtmlGenericControl divTitle;
        protected Image Image1;
        protected Localize locTitle;
        protected SimpleMessageBox messageBox;
        protected UserControls.BackupReportEvent_Job job;
        protected UserControls.BackupReportEvent_VM vm;
        protected ItemButtonPanel buttonPanel;
        protected ValidationSummary valSummary;

        protected void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
            {
                divTitle.Visible = !IsTopView;
                // Only BackupJob selects the job control. Any other or missing value shows the VM
                // control.
                if (ReportType == BackupReportViewType.BackupJob.ToString())
                {
                    job.Visible = true;
                    job.Bind();
                }
                else
                {
                    vm.Visible = true;
                    vm.Bind();
                }
            }
        }

        private string ReportType => Request["reportType"];

        private string CustomerId => Request["customerId"];

        private void GoBack()
        {
            // Rebuilds the report list URL from query values. customerId is kept only when
            // present.
            var redirectUrl = IsTopView
                ? PortalUtils.NavigatePageURL("BackupReport", "reportType", ReportType, "moduleDefId=BackupReport", !string.IsNullOrEmpty(CustomerId) ? "customerId=" + CustomerId : "")
                : PortalUtils.NavigatePageURL("SpaceExchangeServer", "UserID", PanelSecurity.SelectedUserId.ToString(), "moduleDefId=ExchangeServer", "ctl=backup_report", "reportType=" + ReportType);
            Response.Redirect(redirectUrl);
        }

        /// <summary>
        /// Matches the "True" text that BackupReport writes via bool.ToString().
        /// </summary>
        private Boolean IsTopView => Request["isTopView"] == Boolean.TrueString;

        protected void buttonPanel_OnCancelClick(object sender, EventArgs e)
        {
            GoBack();
        }
    }
}
