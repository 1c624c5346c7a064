using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled job (SCHEDULE_TASK_SEND_DAILY_CHECK_IN_APPROVAL_REQUESTS, TalleRex.EnterpriseServer.DataBase Migration4549) that sends the pending
    /// daily check-in change requests to their authorizers through ICheckInApprovalService.
    /// </summary>
    public class SendDailyCheckInApprovalRequestsTask : SchedulerTask
    {
        private readonly Defer<ICheckInApprovalService> _checkInApprovalService;
        private readonly ITaskManager _taskManager;

        public SendDailyCheckInApprovalRequestsTask(Defer<ICheckInApprovalService> checkInApprovalService, ITaskManager taskManager)
        {
            _checkInApprovalService = checkInApprovalService;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start SendDailyCheckInApprovalRequestsTask");

            try
            {
                await _checkInApprovalService.Value.SendAllPendingDailyApprovalRequestsAsync();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End SendDailyCheckInApprovalRequestsTask");
        }
    }
}
