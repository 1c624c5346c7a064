using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled job (SCHEDULE_TASK_SEND_WEEKLY_OVERTIME_APPROVAL_REQUESTS, TalleRex.EnterpriseServer.DataBase Migration4556) that sends the pending
    /// weekly overtime requests to their managers through ICheckInApprovalService.
    /// </summary>
    public class SendWeeklyOvertimeApprovalRequestsTask : SchedulerTask
    {
        private readonly Defer<ICheckInApprovalService> _checkInApprovalService;
        private readonly ITaskManager _taskManager;

        public SendWeeklyOvertimeApprovalRequestsTask(Defer<ICheckInApprovalService> checkInApprovalService, ITaskManager taskManager)
        {
            _checkInApprovalService = checkInApprovalService;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start SendWeeklyOvertimeApprovalRequestsTask");

            try
            {
                await _checkInApprovalService.Value.SendAllPendingWeeklyOvertimeApprovalRequestsAsync();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End SendWeeklyOvertimeApprovalRequestsTask");
        }
    }
}
