using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.ScheduledTasksReport;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using Params = TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParamters.ScheduledTasksReportTask;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled job (SCHEDULE_TASK_SCHEDULED_TASKS_REPORT, TalleRex.EnterpriseServer.DataBase Migration4338) that mails the scheduler's runs of the
    /// last DAYS_BEFORE days (of ORGANIZATION_ID's space, or of every space when it is empty), with the log lines of
    /// the chosen severities, as ScheduledTasksReportManager's workbook.
    /// </summary>
    public class ScheduledTasksReportTask : SchedulerTask
    {
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly ReportEmailHelper _reportEmailHelper;

        public ScheduledTasksReportTask(
            IDbContextFactory dbContextFactory,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            ITaskManager taskManager,
            ReportEmailHelper reportEmailHelper)
        {
            _dbContextFactory = dbContextFactory;
            _packageController = packageController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _reportEmailHelper = reportEmailHelper;
        }

        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("Start ScheduledTasksReportTask");
                var topTask = _taskManager.TopTask;

                var email = string.Concat(topTask.GetParamValue(Params.EmailToNotifyParameter));
                var organizationId = string.Concat(topTask.GetParamValue(Params.OrganizationID));
                // The defaults are the migration's: errors in, warnings and infos out, today only.
                bool includeErrors = EsCodeCommonUtils.ParseBool(topTask.GetParamValue(Params.IncludeErrors), true);
                bool includeWarnings = EsCodeCommonUtils.ParseBool(topTask.GetParamValue(Params.IncludeWarnings), false);
                bool includeInfos = EsCodeCommonUtils.ParseBool(topTask.GetParamValue(Params.IncludeInfos), false);
                int daysBefore = EsCodeCommonUtils.ParseInt(string.Concat(topTask.GetParamValue(Params.DaysBefore)));

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("organizationId", organizationId);
                _taskManager.WriteParameter("daysBefore", daysBefore);

                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);

                int? packageId = null;
                string organizationName = "";
                if (!string.IsNullOrWhiteSpace(organizationId))
                {
                    var organization = _organizationController.Value.GetOrganizationById(organizationId);
                    packageId = organization.PackageId;
                    organizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id);
                }

                var manager = new ScheduledTasksReportManager();
                var records = await manager.GetData(packageId, daysBefore, includeInfos, includeWarnings, includeErrors, _dbContextFactory);
                _taskManager.Write($"{records.Length} scheduled task run(s) found");

                await _reportEmailHelper.SendMessageWithAttachedReportAsync(user, email, manager.GenerateReport(records),
                    organizationName, MailTemplates.SCHEDULED_TASKS_REPORT, "ScheduledTasksReport", topTask.ScheduleId);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception);
            }

            _taskManager.Write("End ScheduledTasksReportTask");
        }
    }
}
