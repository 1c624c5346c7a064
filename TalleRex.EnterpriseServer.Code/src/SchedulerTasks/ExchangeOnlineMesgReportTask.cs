using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled job (SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT, TalleRex.EnterpriseServer.DataBase Migration4671) that mails an organization's
    /// mail-enabled security groups report (IMesgExcelReportManager) to EMAIL, the way
    /// ExchangeOnlineDistributionListsReportTask mails the distribution lists report.
    /// </summary>
    public class ExchangeOnlineMesgReportTask : SchedulerTask
    {
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IMesgExcelReportManager> _mesgExcelReportManager;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly ReportEmailHelper _reportEmailHelper;

        public ExchangeOnlineMesgReportTask(
            SecurityContext securityContext,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IMesgExcelReportManager> mesgExcelReportManager,
            ITaskManager taskManager,
            IDataProvider dataProvider,
            ReportEmailHelper reportEmailHelper)
        {
            _securityContext = securityContext;
            _packageController = packageController;
            _organizationController = organizationController;
            _mesgExcelReportManager = mesgExcelReportManager;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
            _reportEmailHelper = reportEmailHelper;
        }

        public override async Task DoWorkAsync()
        {
            bool removeScheduleAfterExecution = false;

            try
            {
                _taskManager.Write("Start ExchangeOnlineMesgReportTask");
                var topTask = _taskManager.TopTask;

                var email = topTask.GetParamValue("EMAIL").ToString();
                var organizationId = topTask.GetParamValue("ORGANIZATION_ID").ToString();
                removeScheduleAfterExecution =
                    EsCodeCommonUtils.ParseBool(topTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("organizationId", organizationId);
                _taskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                var organization = _organizationController.Value.GetOrganizationById(organizationId);
                var securityGroups = _mesgExcelReportManager.Value.GetReportExcelData(organization.Id, 100);

                if (securityGroups.Count == 0)
                {
                    _taskManager.WriteWarning("This organization has no Mail-Enabled Security Groups");
                }

                await _reportEmailHelper.SendMessageWithAttachedReportAsync(
                    user, email, securityGroups, _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id),
                    MailTemplates.EXCHANGEONLINE_MESG_REPORT_LETTER, "MailEnabledSecurityGroups", topTask.ScheduleId);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
                }
            }

            _taskManager.Write("End ExchangeOnlineMesgReportTask");
        }
    }
}
