using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.ManageEngine;
using TalleRex.EnterpriseServer.Code.ManageEngine.Models;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled job (SCHEDULE_TASK_SERVICE_DESK_CONNECT_WISE_SYNC, TalleRex.EnterpriseServer.DataBase Migration4035/4524) that runs one pass of the
    /// Service Desk Plus and ConnectWise ticket sync through IServiceDeskConnectWiseSyncLogic, which mails its report.
    /// </summary>
    public class ServiceDeskConnectWiseSyncTask : SchedulerTask
    {
        private readonly Defer<IServiceDeskConnectWiseSyncLogic> _serviceDeskConnectWiseSyncLogic;
        private readonly ITaskManager _taskManager;

        public ServiceDeskConnectWiseSyncTask(Defer<IServiceDeskConnectWiseSyncLogic> serviceDeskConnectWiseSyncLogic, ITaskManager taskManager)
        {
            _serviceDeskConnectWiseSyncLogic = serviceDeskConnectWiseSyncLogic;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start ServiceDeskConnectWiseSyncTask");

            try
            {
                var task = _taskManager.TopTask;
                var email = string.Concat(task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY"));
                var skipAfterHours = task.GetBoolParameter("NOT_ESCALATE_AFTER_HOURS", _taskManager, false);
                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("NOT_ESCALATE_AFTER_HOURS", skipAfterHours);

                await _serviceDeskConnectWiseSyncLogic.Value.Run(new ServiceDeskConnectWiseSyncTaskInputDataModel
                {
                    PackageId = task.PackageId,
                    EmailAddressToNotify = email,
                    SkipAfterHours = skipAfterHours
                });
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End ServiceDeskConnectWiseSyncTask");
        }
    }
}
