using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Tasks;

/// <summary>
/// Background task storage over IDataProvider's background task procedures (and the BackgroundTasks
/// table for the queries no procedure serves), for the Scheduler and SchedulerController.
/// </summary>
public class TaskController : ITaskController
{
    private const int SeverityError = 2;

    private readonly IDataProvider _dataProvider;
    private readonly Defer<IDbContextFactory> _dbContextFactory;
    private readonly SecurityContext _securityContext;
    private readonly Defer<ITaskManager> _taskManager;

    public TaskController(IDataProvider dataProvider, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext,
        Defer<ITaskManager> taskManager)
    {
        _dataProvider = dataProvider;
        _dbContextFactory = dbContextFactory;
        _securityContext = securityContext;
        _taskManager = taskManager;
    }

    #region Readers

    public BackgroundTask GetTask(string taskId) => WithParams(ObjectUtils.FillObjectFromDataReader<BackgroundTask>(_dataProvider.GetBackgroundTask(taskId)));

    public List<BackgroundTask> GetScheduleTasks(int scheduleId) => ReadTasks(_dataProvider.GetScheduleBackgroundTasks(scheduleId));

    /// <summary>The unfinished tasks started by a schedule of that scheduler task.</summary>
    public List<BackgroundTasksEntity> GetActiveScheduleTasks(string taskId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.BackgroundTasks.AsNoTracking()
            .Where(t => t.Completed != true && db.Schedule.Any(s => s.ScheduleID == t.ScheduleId && s.TaskID == taskId))
            .ToList();
    }

    /// <summary>
    /// The active schedule tasks whose item parameter equals itemIdParameterValue and whose parameter
    /// parameterName matches parameterValueRegex; a null name skips that check.
    /// </summary>
    public List<BackgroundTask> GetActiveScheduleTasks(string taskId, string itemIdParameterName, string itemIdParameterValue,
        string parameterName, string parameterValueRegex) =>
        GetActiveScheduleTasks(taskId)
            .Select(e => GetTask(e.TaskId))
            .Where(t => t != null
                        && (itemIdParameterName == null || Convert.ToString(t.GetParamValue(itemIdParameterName), CultureInfo.InvariantCulture) == itemIdParameterValue)
                        && Matches(t, parameterName, parameterValueRegex))
            .ToList();

    /// <summary>The unfinished tasks of that name on that item whose parameter matches the expression.</summary>
    public List<BackgroundTask> GetActiveTasks(string taskName, int itemId, string parameterName, string parameterValueRegex)
    {
        List<string> ids;
        using (var db = _dbContextFactory.Value.Create())
        {
            ids = db.BackgroundTasks.AsNoTracking()
                .Where(t => t.Completed != true && t.TaskName == taskName && t.ItemId == itemId)
                .Select(t => t.TaskId).ToList();
        }
        return ids.Select(GetTask).Where(t => t != null && Matches(t, parameterName, parameterValueRegex)).ToList();
    }

    private static bool Matches(BackgroundTask task, string parameterName, string parameterValueRegex) =>
        parameterName == null || parameterValueRegex == null ||
        Regex.IsMatch(Convert.ToString(task.GetParamValue(parameterName), CultureInfo.InvariantCulture) ?? "", parameterValueRegex);

    public void UpdateTaskConcurrency(string taskId, int maxNumberOfSimultaneousTasks)
    {
        using var db = _dbContextFactory.Value.Create();
        db.Database.ExecuteSql(
            $"UPDATE dbo.ScheduleTasks SET MaxNumberOfSimultaneousTasks = {maxNumberOfSimultaneousTasks} WHERE TaskID = {taskId}");
    }

    public List<BackgroundTask> GetTasks() => GetTasks(_securityContext.User.UserId);

    public List<BackgroundTask> GetTasks(int actorId) => ReadTasks(_dataProvider.GetBackgroundTasks(actorId));

    public List<BackgroundTask> GetTasks(Guid guid) => ReadTasks(_dataProvider.GetBackgroundTasks(guid));

    public List<BackgroundTask> GetProcessTasks(BackgroundTaskStatus status) => ReadTasks(_dataProvider.GetProcessBackgroundTasks(status));

    public int GetRunningTasksCount(int userId) => GetTasks(userId).Count(t => !t.Completed);

    // A root task's row is dropped when it completes (TaskManager.CompleteTask); the audit log keeps
    // the finished tasks, with their severity (2: error).

    public async Task<int> GetFailedTasksCount(int packageId)
    {
        using var db = _dbContextFactory.Value.Create();
        return await db.AuditLogDecrypted.CountAsync(l => l.PackageId == packageId && l.SeverityId >= SeverityError);
    }

    public async Task<int> GetCompletedTasksCount(int packageId)
    {
        using var db = _dbContextFactory.Value.Create();
        return await db.AuditLogDecrypted.CountAsync(l => l.PackageId == packageId);
    }

    /// <summary>The tasks finished today and in the six days before, counted by weekday.</summary>
    public async Task<IDictionary<DayOfWeek, int>> GetCompletedTasksCountForLastWeek(int packageId)
    {
        DateTimeOffset from = new DateTimeOffset(DateTime.Today.AddDays(-6));
        using var db = _dbContextFactory.Value.Create();
        List<DateTimeOffset> finished = await db.AuditLogDecrypted
            .Where(l => l.PackageId == packageId && l.FinishDate >= from)
            .Select(l => l.FinishDate).ToListAsync();
        return finished.GroupBy(d => d.LocalDateTime.DayOfWeek).ToDictionary(g => g.Key, g => g.Count());
    }

    public BackgroundTask GetTopTask(Guid guid) => WithParams(ObjectUtils.FillObjectFromDataReader<BackgroundTask>(_dataProvider.GetBackgroundTopTask(guid)));

    private List<BackgroundTask> ReadTasks(IDataReader reader)
    {
        List<BackgroundTask> tasks = ObjectUtils.CreateListFromDataReader<BackgroundTask>(reader);
        tasks.ForEach(t => WithParams(t));
        return tasks;
    }

    private BackgroundTask WithParams(BackgroundTask task)
    {
        if (task != null && task.Id > 0)
        {
            task.Params = GetTaskParams(task.Id);
        }
        return task;
    }

    #endregion

    #region Manipulations

    public int AddTask(BackgroundTask task)
    {
        task.Id = _dataProvider.AddBackgroundTask(task.Guid, task.TaskId, task.ScheduleId, task.PackageId, task.UserId, task.EffectiveUserId,
            task.TaskName, task.ItemId, task.ItemName, task.StartDate, 0, 0, task.MaximumExecutionTime, task.Source, task.Severity,
            task.Completed, false, task.Status, task.MinimumRecordSeverityForSave);
        AddTaskParams(task.Id, task.Params);
        return task.Id;
    }

    public void UpdateTaskWithParams(BackgroundTask task)
    {
        UpdateTask(task, true);
        UpdateBackgroundTaskParams(task);
    }

    /// <summary>
    /// A completed task is removed, any other written; true when it was removed. A running task of
    /// this thread of work (the Scheduler's RunBackgroundTask) becomes the task manager's current task,
    /// so the scheduler task it runs writes into it.
    /// </summary>
    public bool UpdateTaskAndRemoveIfNeed(BackgroundTask task, bool stateChangedAlso = false)
    {
        if (task.Completed)
        {
            DeleteBackgroundTask(task.Id);
            return true;
        }
        UpdateTask(task, stateChangedAlso);
        if (task.Status == BackgroundTaskStatus.Running && _taskManager.Value is TaskManager taskManager)
        {
            taskManager.Adopt(task);
        }
        return false;
    }

    /// <summary>Without stateChangedAlso the stored status stays; the rest of the task is written.</summary>
    public void UpdateTask(BackgroundTask task, bool stateChangedAlso = false)
    {
        BackgroundTaskStatus status = stateChangedAlso ? task.Status : GetTask(task.TaskId)?.Status ?? task.Status;
        _dataProvider.UpdateBackgroundTask(task.Guid, task.Id, task.ScheduleId, task.PackageId, task.TaskName, task.ItemId, task.ItemName,
            task.Completed ? task.FinishDate : DateTime.Now, 0, 0, task.MaximumExecutionTime, task.Source, task.Severity, task.Completed,
            false, status, task.MinimumRecordSeverityForSave);
    }

    public void UpdateBackgroundTaskParams(BackgroundTask task)
    {
        _dataProvider.DeleteBackgroundTaskParams(task.Id);
        AddTaskParams(task.Id, task.Params);
    }

    public void DeleteBackgroundTasks(Guid guid) => _dataProvider.DeleteBackgroundTasks(guid);

    public void DeleteBackgroundTask(int id) => _dataProvider.DeleteBackgroundTask(id);

    #endregion

    #region Parameters

    public void AddTaskParams(int taskId, List<BackgroundTaskParameter> parameters)
    {
        foreach (BackgroundTaskParameter parameter in parameters ?? [])
        {
            if (parameter == null) continue;
            _dataProvider.AddBackgroundTaskParam(taskId, parameter.Name,
                Convert.ToString(parameter.Value, CultureInfo.InvariantCulture), parameter.Value?.GetType().FullName);
        }
    }

    /// <summary>The stored values come back as text (Name and SerializerValue, or Value, columns).</summary>
    public List<BackgroundTaskParameter> GetTaskParams(int taskId)
    {
        var table = new DataTable();
        using (IDataReader reader = _dataProvider.GetBackgroundTaskParams(taskId))
        {
            table.Load(reader);
        }
        string valueColumn = table.Columns.Contains("SerializerValue") ? "SerializerValue" : "Value";
        return table.Rows.Cast<DataRow>()
            .Select(row => new BackgroundTaskParameter(Convert.ToString(row["Name"]),
                table.Columns.Contains(valueColumn) && row[valueColumn] != DBNull.Value ? row[valueColumn].ToString() : null))
            .ToList();
    }

    #endregion

    #region Log Records

    public void AddLog(BackgroundTaskLogRecord log)
    {
        string xmlParameters = log.XmlParameters;
        if (xmlParameters == null && log.TextParameters != null)
        {
            using var writer = new StringWriter();
            new XmlSerializer(typeof(string[])).Serialize(writer, log.TextParameters);
            xmlParameters = writer.ToString();
        }
        _dataProvider.AddBackgroundTaskLog(log.TaskId, log.Date, log.ExceptionStackTrace, log.InnerTaskStart == 1, log.Severity,
            log.Text, log.TextIdent, xmlParameters);
    }

    public List<BackgroundTaskLogRecord> GetLogs(BackgroundTask task, DateTime startLogTime) =>
        ReadLogs(_dataProvider.GetBackgroundTaskLogs(task.Id, startLogTime));

    public List<BackgroundTaskLogRecord> GetLogRecordsNext(string taskId, int lastLogId) =>
        GetTask(taskId) is { } task ? ReadLogs(_dataProvider.GetBackgroundTaskLogsNext(task.Id, lastLogId)) : [];

    public List<BackgroundTaskLogRecord> GetLogRecordsOldPage(string taskId, int logId) =>
        GetTask(taskId) is { } task ? ReadLogs(_dataProvider.GetBackgroundTaskLogsOldPage(task.Id, logId)) : [];

    // BackgroundTaskTinyView and TaskLogSummary hold no members that any line reads.
    public Task<BackgroundTaskTinyView> GetTaskWithLogRecordsNextBySeverityList(string taskId, int lastLogId, int[] severityList, int pageSize) =>
        Task.FromResult(GetTask(taskId) == null ? null : new BackgroundTaskTinyView());

    public Task<BackgroundTaskTinyView> GetTaskWithLogRecordsOldBySeverityList(string taskId, int beforeLogId, int[] severityList, int pageSize) =>
        Task.FromResult(GetTask(taskId) == null ? null : new BackgroundTaskTinyView());

    public Task<TaskLogSummary> GetTaskLogSummary(string taskId, int maxRecords) =>
        Task.FromResult(GetTask(taskId) == null ? null : new TaskLogSummary());

    private static List<BackgroundTaskLogRecord> ReadLogs(IDataReader reader)
    {
        List<BackgroundTaskLogRecord> logs = ObjectUtils.CreateListFromDataReader<BackgroundTaskLogRecord>(reader);
        foreach (BackgroundTaskLogRecord log in logs.Where(l => !string.IsNullOrEmpty(l.XmlParameters)))
        {
            try
            {
                using var text = new StringReader(log.XmlParameters);
                log.TextParameters = (string[])new XmlSerializer(typeof(string[])).Deserialize(text);
            }
            catch (InvalidOperationException)
            {
                // not written by this controller or the task manager
            }
        }
        return logs;
    }

    #endregion

    #region Cleanup

    /// <summary>Removes every unfinished task of this server.</summary>
    public void ForceClearCurrentTasks()
    {
        List<int> ids;
        using (var db = _dbContextFactory.Value.Create())
        {
            ids = db.BackgroundTasks.AsNoTracking().Where(t => t.Completed != true).Select(t => t.ID).ToList();
        }
        ids.ForEach(DeleteBackgroundTask);
    }

    #endregion
}
