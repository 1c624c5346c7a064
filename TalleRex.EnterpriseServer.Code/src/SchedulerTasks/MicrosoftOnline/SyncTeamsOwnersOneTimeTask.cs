/*
 * Runs once. It reads the USER_ID task parameter, syncs Teams owners through the documents
 * controller for that user, and then deletes its own schedule. Any failure is logged and
 * swallowed, and the schedule is deleted in that case too.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using System;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline;

public class SyncTeamsOwnersOneTimeTask : SchedulerTask
{
    private readonly IDocumentsController _documentsController;
    private readonly ITaskManager _taskManager;
    private readonly IDataProvider _dataProvider;
    public const string ScheduleTaskId = "SCHEDULE_TASK_SYNC_TEAMS_OWNERS";
    public const string UserId = "USER_ID";

    public SyncTeamsOwnersOneTimeTask(
        IDocumentsController documentsController,
        ITaskManager taskManager,
        IDataProvider dataProvider)
    {
        _documentsController = documentsController;
        _taskManager = taskManager;
        _dataProvider = dataProvider;
    }

    public override async Task DoWorkAsync()
    {
        var topTask = _taskManager.TopTask;
        try
        {
            _taskManager.Write("Start SyncTeamsOwnersOneTimeTask");
            var logonUserIdparam = topTask.GetParamValue(UserId);
            // A missing USER_ID raises a business error that the catch below only logs.
            if(logonUserIdparam == null)
            {
                throw new BusinessErrorException(new[] { new BusinessError{ Message="There is no user id in the parameters.", Code="SyncTeamsOwnersOneTimeTask"} });
            }

            // int.Parse throws on a non-numeric value, and that is also caught and logged.
            var logonUserId = int.Parse(logonUserIdparam.ToString());
            await _documentsController.SyncTeamsOwners(logonUserId);


        }
        catch (Exception ex)
        {
            // Every exception, cancellation included, is logged here and not rethrown.
            _taskManager.WriteError(ex);
            // Returning from the catch still runs the finally block, so the schedule is deleted
            // after a failure as well.
            return;
        }
        finally
        {
            _taskManager.Write("End SyncTeamsOwnersOneTimeTask");

            // Placed in finally so the schedule is removed whether the sync succeeded or failed.
            _dataProvider.DeleteSchedule(1,  topTask.ScheduleId);
        }
    }
}
