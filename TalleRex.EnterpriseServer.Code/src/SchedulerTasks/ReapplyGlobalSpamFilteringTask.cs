/*
 * Runs the global spam filtering reapply logic from the scheduler and can remove its own schedule
 * afterwards. A boolean task parameter, false by default, decides whether the schedule is deleted
 * once the run finishes.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class ReapplyGlobalSpamFilteringTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly TalleRex.Base.Defer.Defer<IReapplyGlobalSpamFilteringTaskLogic> _logic;
        private readonly IDataProvider _dataProvider;

        public ReapplyGlobalSpamFilteringTask(ITaskManager taskManager,
            TalleRex.Base.Defer.Defer<IReapplyGlobalSpamFilteringTaskLogic> logic,
            IDataProvider dataProvider)
        {
            _taskManager = taskManager;
            _logic = logic;
            _dataProvider = dataProvider;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            _taskManager.Write("Start ReapplyGlobalSpamFilteringTask");

            // Set before the try, so the finally block sees false if reading the parameter throws,
            // which keeps the schedule.
            var removeScheduleAfterExecution = false;
            try
            {
                removeScheduleAfterExecution = ScheduleTaskParametersHelper.GetBoolParameter(_taskManager.TopTask, "REMOVE_SCHEDULE_AFTER_EXECUTION", _taskManager, false);
                _taskManager.WriteParameter("REMOVE_SCHEDULE_AFTER_EXECUTION", removeScheduleAfterExecution);
                _logic.Value.Run();
            }
            catch (OperationCanceledException)
            {
                // Rethrown, but the finally block's work still runs first on cancellation.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End ReapplyGlobalSpamFilteringTask");
                // Deletion happens in finally, so with the flag set the schedule is removed after
                // a failed or cancelled run as well as after a successful one.
                if (removeScheduleAfterExecution)
                {
                    _dataProvider.DeleteSchedule(1, _taskManager.TopTask.ScheduleId);
                }
            }
        }
    }
}
