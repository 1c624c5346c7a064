using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.EnterpriseServer.Code.Tasks;
using Params = TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParamters.GuardedActionRetentionTask;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled job (SCHEDULE_TASK_GUARDED_ACTION_RETENTION, TalleRex.EnterpriseServer.DataBase Migration4997) that purges the guarded email action
    /// records past their retention windows through GuardedActionRetention.Purge.
    /// </summary>
    public class GuardedActionRetentionTask : SchedulerTask
    {
        private readonly IDbContextFactory _dbContextFactory;
        private readonly ITaskManager _taskManager;

        public GuardedActionRetentionTask(IDbContextFactory dbContextFactory, ITaskManager taskManager)
        {
            _dbContextFactory = dbContextFactory;
            _taskManager = taskManager;
        }

        public override Task DoWorkAsync()
        {
            _taskManager.Write("Start GuardedActionRetentionTask");

            // Normalize gives a missing or non-positive parameter its default.
            var options = GuardedActionRetentionOptions.Normalize(Param(Params.FailedRetentionDays),
                Param(Params.SucceededRetentionDays), Param(Params.BatchSize));
            var result = GuardedActionRetention.Purge(_dbContextFactory, _taskManager, DateTime.UtcNow, options);

            _taskManager.Write($"Removed {result.ApprovalsRemoved} approval request(s), {result.ExecutionsRemovedTotal} execution(s) (" +
                string.Join(", ", result.ExecutionsRemoved.Select(e => $"{e.Key}: {e.Value}")) + $"), {result.InvestigationsRemoved} investigation(s)" +
                (result.MoreDue ? "; more are due and are left for the next run." : "."));
            _taskManager.Write("End GuardedActionRetentionTask");
            return Task.CompletedTask;
        }

        private int Param(string name) => int.TryParse(_taskManager.TopTask.GetParamValue(name)?.ToString(), out int value) ? value : 0;
    }
}
