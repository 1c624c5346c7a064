/*
 * Generates a report on empty distribution lists as a scheduled job. It reads a notification
 * address, an organization item id and a manager-as-member flag from the top task and logs them.
 * It then awaits the distribution-list service with those values plus the schedule's type and the
 * task's package id. Errors are logged, cancellation is passed on to the caller, and the end
 * message is written on every exit path.
 */
using System;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.EmptyDistributionListsReport;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Threading.Tasks;


namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class EmptyDistributionListsReportTask : SchedulerTask
    {
        private readonly Defer<IEmptyDistributionListsService> _emptyDistributionListsReportTaskLogic;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;

        public EmptyDistributionListsReportTask(ITaskManager taskManager
            , Defer<ISchedulerController> schedulerController, Defer<IEmptyDistributionListsService> emptyDistributionListsReportTaskLogic)
        {
            _taskManager = taskManager;
            _schedulerController = schedulerController;
            _emptyDistributionListsReportTaskLogic = emptyDistributionListsReportTaskLogic;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start EmptyDistributionListsReportTask");

            try
            {
                var taskToProcess = _taskManager.TopTask;
                // Looked up inside the try, so a failing lookup is logged as an error rather than
                // escaping the task.
                var schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

                taskToProcess.ItemName.SetItemName(_taskManager);

                var emailAddressToNotify = ScheduleTaskParametersHelper.GetStringParameter(taskToProcess, "EMAIL_ADDRESS_TO_NOTIFY", _taskManager, "");
                var organizationItemId = ScheduleTaskParametersHelper.GetIntParameter(taskToProcess, "ORGANIZATION_ITEM_ID", _taskManager, 80);
                var assignManagerAsMember = ScheduleTaskParametersHelper.GetBoolParameter(taskToProcess, "ASSIGN_MANAGER_AS_MEMBER", _taskManager, false);

                // Echoed before generation starts, so the run log shows the inputs even when the
                // report call throws.
                _taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailAddressToNotify);
                _taskManager.WriteParameter("ORGANIZATION_ITEM_ID", organizationItemId);
                _taskManager.WriteParameter("ASSIGN_MANAGER_AS_MEMBER", assignManagerAsMember);

                // Unlike the DNS refresh task, this task does not delete a Once schedule itself;
                // it passes the schedule type on.
                await _emptyDistributionListsReportTaskLogic.Value.GenerateEmptyDistributionListsReport(schedule.ScheduleType, taskToProcess.PackageId, emailAddressToNotify, organizationItemId, assignManagerAsMember);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown rather than logged, so the caller sees the run stop;
                // the finally block still writes the end message.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End EmptyDistributionListsReportTask");
            }
        }
    }
}
