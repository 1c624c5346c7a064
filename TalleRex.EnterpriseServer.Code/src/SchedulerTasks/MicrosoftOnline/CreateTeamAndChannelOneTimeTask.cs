/*
 * Runs once to create a team and channel for the user id stored in the schedule's parameters,
 * logging any failure and deleting its schedule afterward in every case.
 */
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline;

/// <summary>
/// This task is used to create a team and channel for a user.
/// It is a one-time task that runs when the schedule is triggered.
/// </summary>
public class CreateTeamAndChannelOneTimeTask : SchedulerTask
{
    private readonly IDocumentsController _documentsController;
    private readonly ITaskManager _taskManager;
    private readonly IDataProvider _dataProvider;

    public const string ScheduleTaskId = "SCHEDULE_TASK_CREATE_TEAM_AND_CHANNEL";
    /// <summary>
    /// Parameter key read from the top task to find the user; its value must parse as an integer.
    /// </summary>
    public const string UserId = "USER_ID";
    
    public CreateTeamAndChannelOneTimeTask(IDocumentsController documentsController, ITaskManager taskManager, IDataProvider dataProvider)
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
            _taskManager.Write("Start CreateTeamAndChannelOneTimeTask");

            var userInParams = topTask.GetParamValue(UserId);
            // A missing user id raises a business error that the catch below only logs.
            if (userInParams == null)
            {
                var errors = new BusinessError[] { new() { Message = "There is no user id in the parameters.", Code = "CreateTeamAndChannelOneTimeTask" } };
                throw new BusinessErrorException(errors);
            }
            
            // A non-numeric value throws here and is likewise logged rather than rethrown.
            var userId = int.Parse(userInParams.ToString());

            await _documentsController.CreateTeamAndChannel(userId);
        }
        catch (Exception e)
        {
            // Every exception, cancellation included, is logged and not rethrown.
            _taskManager.WriteError(e);
        }
        finally
        {
            // This runs on success and failure alike, so a failed run still removes its schedule.
            _taskManager.Write("End CreateTeamAndChannelOneTimeTask");
            
            // Delete one-time schedule from DB
            _dataProvider.DeleteSchedule(1, topTask.ScheduleId);
        }
    }
}
