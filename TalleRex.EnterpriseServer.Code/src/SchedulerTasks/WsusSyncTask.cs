using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Wsus;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled job (SCHEDULE_TASK_WSUS_SYNC, TalleRex.EnterpriseServer.DataBase Migration4036) that sends every WSUS service of the Wsus resource
    /// group the organizations' Autopilot computer groups through IWsusController.SyncAutopilotComputerGroups.
    /// </summary>
    public class WsusSyncTask : SchedulerTask
    {
        private readonly Defer<IWsusController> _wsusController;
        private readonly ITaskManager _taskManager;

        public WsusSyncTask(Defer<IWsusController> wsusController, ITaskManager taskManager)
        {
            _wsusController = wsusController;
            _taskManager = taskManager;
        }

        public override Task DoWorkAsync()
        {
            _taskManager.Write("Start WsusSyncTask");

            // The controller logs its own failures in its WSUS task and does not throw.
            _wsusController.Value.SyncAutopilotComputerGroups();

            _taskManager.Write("End WsusSyncTask");
            return Task.CompletedTask;
        }
    }
}
