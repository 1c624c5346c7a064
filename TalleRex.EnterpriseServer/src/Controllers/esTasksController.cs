using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// Long running tasks management controller. Tasks come in different kinds: one-time tasks (run just once) and scheduled tasks (run periodically).
/// 		Examples of one-time tasks: online scan for virus, http requests for site check (can take several hours).
/// 		Examples of scheduled tasks: backup creation, email accounts update, statistics update.
/// 		
/// 	Taskmanager tracks running tasks by recording current task object in the database. Every task implements ITask interface (there are some ITask descendants
/// 		containing more functionality tailored for specific task types). Both the task object and it's state are saved in the database. Using this data
/// 		it's possible to track task execution even after server restart (for example shutdown while statistics are uploading: even after restart, 
/// 		task will continue executing). Job log records are saved to the database, too.
/// 		
/// 	In addition to regual windows services which are always in execution state, tasks can be executed by scheduling infrastructure: 
/// 		Scheduler service, which constantly checks background task schedules in the database which are due to execute and spawns corresponding tasks
/// 		when needed. It uses two queues for task management: one for regular tasks and another one for relatively simple to execute backup ones.
/// 		
/// 	How to add a new background task type:
/// 		1) create the new task class and add it to the Tasks folder (derive from regular task, scheduled task or job - proxy ones, if required), note unique task
/// 			ID attribute
/// 		2) if specific parameters are required for the task object, add a new field to the SchedulerTaskParams table
/// 		3) use BackgroundTaskController.StartTask ( ) function to run the task
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esTasksController : ControllerBase
{
    private readonly ISchedulerController _schedulerController;
    private readonly ITaskController _taskController;
    private readonly ITaskManager _taskManager;
    private readonly SecurityContext _securityContext;

    private static readonly BackgroundTaskStatus[] RunningStatuses =
        [BackgroundTaskStatus.Running, BackgroundTaskStatus.Pausing, BackgroundTaskStatus.Stopping];

    public esTasksController(ITaskManager taskManager, ITaskController taskController, ISchedulerController schedulerController, SecurityContext securityContext)
    {
        _securityContext = securityContext;
        _taskManager = taskManager;
        _taskController = taskController;
        _schedulerController = schedulerController;
    }

    /// <summary>
    /// A task with no effective user (zero) is visible only to administrators; a null task is never
    /// accessible.
    /// </summary>
    private bool HasAccessToTask(BackgroundTask task) =>
        task != null &&
        (_securityContext.IsAdministrator ||
         (task.EffectiveUserId != 0 && _securityContext.HasAccessToUserId(task.EffectiveUserId)));

    /// <summary>
    /// Looks the task up through the task controller rather than the task manager; callers use it
    /// only as an access gate and may then fetch the task again from another source.
    /// </summary>
    private BackgroundTask GetAccessibleTask(string taskId)
    {
        var task = _taskController.GetTask(taskId);
        return HasAccessToTask(task) ? task : null;
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public BackgroundTask GetTask(string taskId)
    {
        // Unlike the other read endpoints, the task comes from the task manager and is returned
        // whole, or null when missing or not accessible.
        var task = _taskManager.GetTask(taskId);
        return HasAccessToTask(task) ? task : null;
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public BackgroundTask GetTaskWithLogRecords(string taskId, DateTime startLogTime)
    {
        // The access check reads the task once, and the task manager reads it again with its log
        // records; a null result means either not found or not allowed, and the caller cannot tell
        // which.
        return GetAccessibleTask(taskId) != null ? _taskManager.GetTaskWithLogRecords(taskId, startLogTime) : null;
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public async Task<BackgroundTaskTinyView> GetTaskWithLogRecordsNextBySeverityList(string taskId, int lastLogId, int[] severityList, int pageSize)
    {
        // Pages forward from lastLogId, keeping only the listed severities; the gate returns null
        // instead of an empty view when access is denied.
        return GetAccessibleTask(taskId) != null
            ? await _taskController.GetTaskWithLogRecordsNextBySeverityList(taskId, lastLogId, severityList, pageSize)
            : null;
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public async Task<BackgroundTaskTinyView> GetTaskWithLogRecordsOldBySeverityList(string taskId, int beforeLogId, int[] severityList, int pageSize)
    {
        return GetAccessibleTask(taskId) != null
            ? await _taskController.GetTaskWithLogRecordsOldBySeverityList(taskId, beforeLogId, severityList, pageSize)
            : null;
    }

    [AiExposed]
    [HttpPost]
    [Obsolete("It is deprecated. Legacy Portal uses it.")]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public List<BackgroundTaskLogRecord> GetLogRecordsNext(string taskId, int lastLogId)
    {
        // Denied or missing tasks give an empty list, not null, so the legacy caller can always
        // iterate.
        return GetAccessibleTask(taskId) != null ? _taskController.GetLogRecordsNext(taskId, lastLogId) : [];
    }

    [AiExposed]
    [HttpPost]
    [Obsolete("It is deprecated. Legacy Portal uses it.")]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public List<BackgroundTaskLogRecord> GetLogRecordsOldPage(string taskId, int logId)
    {
        return GetAccessibleTask(taskId) != null ? _taskController.GetLogRecordsOldPage(taskId, logId) : [];
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public int GetTasksNumber()
    {
        return _taskManager.GetTasksNumber();
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public List<BackgroundTask> GetRunningTasks(string nameFilter)
    {
        // A task counts as running only when it is not completed and its status is Running,
        // Pausing or Stopping, so a task being paused or stopped still shows. The name filter is
        // trimmed and matched case-insensitively against both task name and item name; a blank
        // filter keeps everything. Oldest start first.
        return _taskController.GetTasks()
            .Where(t => !t.Completed && RunningStatuses.Contains(t.Status) && HasAccessToTask(t))
            .Where(t => string.IsNullOrWhiteSpace(nameFilter) ||
                        (t.TaskName ?? string.Empty).Contains(nameFilter.Trim(), StringComparison.OrdinalIgnoreCase) ||
                        (t.ItemName ?? string.Empty).Contains(nameFilter.Trim(), StringComparison.OrdinalIgnoreCase))
            .OrderBy(t => t.StartDate)
            .ToList();
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public async Task<TaskLogSummary> GetTaskLogSummary(string taskId, int maxRecords)
    {
        return GetAccessibleTask(taskId) != null
            ? await _taskController.GetTaskLogSummary(taskId, maxRecords)
            : null;
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public List<BackgroundTask> GetUserTasks([UserId] int userId)
    {
        // Access here rests on the UserId parameter attribute, not on HasAccessToTask.
        return _taskManager.GetUserTasks(userId);
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View, AccountTypes = PeerPermContext.HostingAdmin)]
    public List<string> GetProcessTaskNames(BackgroundTaskStatus status)
    {
        // Entries read "TaskName - ItemName" when an item name exists, else the task name, or an
        // empty string when both are missing.
        return _taskController.GetProcessTasks(status).Select(t => !string.IsNullOrEmpty(t.ItemName) ? t.TaskName + " - " + t.ItemName : t.TaskName ?? "").ToList();
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public List<BackgroundTask> GetUserCompletedTasks([UserId] int userId)
    {
        return _taskManager.GetUserCompletedTasks(userId);
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage)]
    public void SetTaskNotifyOnComplete(string taskId)
    {
        // Inaccessible or unknown tasks are ignored silently, so the caller gets no error either
        // way.
        if (GetAccessibleTask(taskId) == null)
        {
            return;
        }

        _taskManager.SetTaskNotifyOnComplete(taskId);
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage)]
    public void StopTask(string taskId)
    {
        var task = GetAccessibleTask(taskId);
        if (task == null)
        {
            return;
        }

        // A scheduled task is stopped through its schedule first; only a negative result from the
        // scheduler falls back to stopping the task directly.
        if (task.ScheduleId > 0)
        {
            var result = _schedulerController.StopSchedule(task.ScheduleId);
            if (result < 0)
            {
                _taskManager.StopTask(taskId, true);
            }
        }
        else
        {
            _taskManager.StopTask(taskId, true);
        }
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage, AccountTypes = PeerPermContext.HostingAdmin)]
    public void UpdateTaskConcurrency(string taskId, int maxNumberOfSimultaneousTasks)
    {
        // No per-task access check; the HostingAdmin account type restriction on the attribute is
        // the only gate.
        _taskController.UpdateTaskConcurrency(taskId, maxNumberOfSimultaneousTasks);
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage)]
    public void PauseTask(string taskId)
    {
        var task = GetAccessibleTask(taskId);
        if (task == null)
        {
            return;
        }

        // Only scheduled tasks can be paused; a one-time task is left untouched with no error.
        if (task.ScheduleId > 0)
        {
            _schedulerController.SetTaskToPausing(task.ScheduleId);
        }
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage)]
    public void ResumeTask(string taskId)
    {
        var task = GetAccessibleTask(taskId);
        if (task == null)
        {
            return;
        }

        _taskManager.ResumeTask(taskId);
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage, AccountTypes = PeerPermContext.HostingAdmin)]
    public void PauseAllActiveScheduledTasks()
    {
        _schedulerController.PauseAllActiveScheduledTasks();
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage, AccountTypes = PeerPermContext.HostingAdmin)]
    public BackgroundTask[] GetActivePauseableScheduledTasks()
    {
        return _schedulerController.GetActivePauseableScheduledTasks().ToArray();
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage)]
    public void StopTasks(string[] taskIds)
    {
        // A null list is treated as empty. Each id goes through StopTask, so inaccessible ids are
        // skipped one by one.
        foreach (var taskId in taskIds ?? [])
        {
            StopTask(taskId);
        }
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage, AccountTypes = PeerPermContext.HostingAdmin)]
    public void ForceClearCurrentTasks()
    {
        _taskController.ForceClearCurrentTasks();
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage)]
    public void RestartTasks(string[] taskIds)
    {
        foreach (var taskId in taskIds ?? [])
        {
            // The task is read before it is stopped so its schedule, source and parameters are
            // still at hand for the restart.
            var task = GetAccessibleTask(taskId);

            if (task == null)
            {
                continue;
            }

            StopTask(taskId);

            // A scheduled task restarts through its schedule; a one-time task is started again as
            // a new task with the same source, item, limits and parameters, copied from the
            // stopped one.
            if (task.ScheduleId > 0)
            {
                _schedulerController.StartSchedule(task.ScheduleId);
            }
            else
            {
                _taskManager.StartTask(null, task.Source, task.TaskName, task.ItemName, task.ItemId, task.ScheduleId, task.PackageId, task.MaximumExecutionTime, task.Params, task.MinimumRecordSeverityForSave);
            }
        }
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage, AccountTypes = PeerPermContext.HostingAdmin)]
    public void ResetSyslog()
    {
        _taskManager.ResetSyslog();
    }

    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.Manage, AccountTypes = PeerPermContext.HostingAdmin)]
    public bool TestSyslogConnection(string host, string protocol, string format, bool ignoreCertErrors)
    {
        return _taskManager.TestSyslogConnection(host, protocol, format, ignoreCertErrors);
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public int GetRunningTasksCount([UserId] int userId)
    {
        return _taskController.GetRunningTasksCount(userId);
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public async Task<int> GetFailedTasksCount([PackageIdAttribute(false)] int packageId)
    {
        return await _taskController.GetFailedTasksCount(packageId);
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public async Task<int> GetCompletedTasksCount([PackageIdAttribute(false)] int packageId)
    {
        return await _taskController.GetCompletedTasksCount(packageId);
    }

    [AiExposed]
    [HttpPost]
    [PeerRolesSecurity.Access(PeerPerm.Tasks_Manage, RoleAccessType.View)]
    public async Task<IDictionary<DayOfWeek, int>> GetCompletedTasksCountForLastWeek([PackageIdAttribute(false)] int packageId)
    {
        return await _taskController.GetCompletedTasksCountForLastWeek(packageId);
    }

}
