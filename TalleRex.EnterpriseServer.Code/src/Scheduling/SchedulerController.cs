using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Scheduling;

/// <summary>
/// Schedules over the schedule procedures of IDataProvider and ScheduleDataProvider (the claims of
/// scheduler instances), and the jobs the Scheduler runs, for the Scheduler, TaskManager and the
/// controllers that create one-time tasks.
/// </summary>
public class SchedulerController : ISchedulerController
{
    private const string RunScheduleSource = "SCHEDULER";
    private const string RunScheduleTaskName = "RUN_SCHEDULE";

    private readonly IDataProvider _dataProvider;
    private readonly ScheduleDataProvider _scheduleDataProvider;
    private readonly Defer<IDbContextFactory> _dbContextFactory;
    private readonly SecurityContext _securityContext;
    private readonly Defer<ITaskController> _taskController;
    private readonly Defer<IServiceScopeFactory> _serviceScopeFactory;
    private readonly Defer<ICryptoController> _cryptoController;

    public SchedulerController(IDataProvider dataProvider, ScheduleDataProvider scheduleDataProvider,
        Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, Defer<ITaskController> taskController,
        Defer<IServiceScopeFactory> serviceScopeFactory, Defer<ICryptoController> cryptoController = null)
    {
        _dataProvider = dataProvider;
        _scheduleDataProvider = scheduleDataProvider;
        _dbContextFactory = dbContextFactory;
        _securityContext = securityContext;
        _taskController = taskController;
        _serviceScopeFactory = serviceScopeFactory;
        _cryptoController = cryptoController;
    }

    private int ActorId => _securityContext.User.UserId;

    #region Tasks and schedules

    public DateTime GetSchedulerTime() => DateTime.Now;

    public List<ScheduleTaskInfo> GetScheduleTasks(int UserID) =>
        ObjectUtils.CreateListFromDataReader<ScheduleTaskInfo>(_dataProvider.GetScheduleTasks(UserID));

    public ScheduleTaskInfo GetScheduleTask(string taskId) =>
        ObjectUtils.FillObjectFromDataReader<ScheduleTaskInfo>(_dataProvider.GetScheduleTask(ActorId, taskId));

    public int? GetScheduleTaskRoleId(string taskId) => GetScheduleTask(taskId)?.RoleId;

    public DataSet GetSchedules(int packageId) => _dataProvider.GetSchedules(ActorId, packageId);

    public bool AnySchedule(int packageId, string taskId, ScheduleType typeId) => _dataProvider.AnySchedule(packageId, taskId, typeId);

    /// <summary>
    /// enabledFilter and lastResultFilter: -1 keeps every row; otherwise only rows whose Enabled
    /// (1 or 0) or LastResult column equals the filter stay, where the result holds that column.
    /// </summary>
    public DataSet GetSchedulesPaged(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn,
        int startRow, int maximumRows, int enabledFilter, int lastResultFilter)
    {
        DataSet ds = _dataProvider.GetSchedulesPaged(ActorId, packageId, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        DataTable table = ds?.Tables.Count > 1 ? ds.Tables[1] : ds?.Tables.Count > 0 ? ds.Tables[0] : null;
        if (table != null)
        {
            foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
            {
                if ((enabledFilter >= 0 && table.Columns.Contains("Enabled") && Convert.ToInt32(row["Enabled"]) != enabledFilter) ||
                    (lastResultFilter >= 0 && table.Columns.Contains("LastResult") && row["LastResult"] != DBNull.Value &&
                     Convert.ToInt32(row["LastResult"]) != lastResultFilter))
                {
                    row.Delete();
                }
            }
            table.AcceptChanges();
        }
        return ds;
    }

    public SchedulerJob GetScheduleComplete(int scheduleId) =>
        CreateCompleteScheduleFromDataSet(_dataProvider.GetSchedule(ActorId, scheduleId));

    public ScheduleInfo GetSchedule(int scheduleId) => GetScheduleComplete(scheduleId)?.ScheduleInfo;

    public List<ScheduleTaskViewConfiguration> GetScheduleTaskViewConfigurations(string taskId) =>
        ObjectUtils.CreateListFromDataReader<ScheduleTaskViewConfiguration>(_dataProvider.GetScheduleTaskViewConfigurations(taskId));

    public ScheduleInfo GetScheduleInternal(int scheduleId) =>
        ObjectUtils.FillObjectFromDataReader<ScheduleInfo>(_dataProvider.GetScheduleInternal(scheduleId));

    public List<ScheduleTaskParameterInfo> GetScheduleParameters(string taskId, int scheduleId)
    {
        var table = new DataTable();
        using (IDataReader reader = _dataProvider.GetScheduleParameters(ActorId, taskId, scheduleId))
        {
            table.Load(reader);
        }
        return table.Rows.Cast<DataRow>().Select(row => CreateReadableParameter(row, taskId)).ToList();
    }

    #endregion

    #region Scheduler instances and jobs

    public int GetSchedulerInstanceId() =>
        _scheduleDataProvider.GetSchedulerInstanceId(Environment.MachineName, AppContext.BaseDirectory);

    public bool GrabNextSchedule(int instanceId, DateTimeOffset date) => _scheduleDataProvider.GrabNextSchedule(instanceId, date);

    /// <summary>
    /// Claims, like the GrabNextSchedule procedure, one enabled, unclaimed, due schedule for the
    /// instance, leaving out the excluded ones.
    /// </summary>
    public bool GrabNextSchedule(int instanceId, DateTimeOffset date, int[] excludedSchedules)
    {
        if (excludedSchedules == null || excludedSchedules.Length == 0)
        {
            return GrabNextSchedule(instanceId, date);
        }

        DateTime due = date.LocalDateTime;
        using var db = _dbContextFactory.Value.Create();
        ScheduleEntity schedule = db.Schedule
            .Where(s => s.Enabled && s.SchedulerInstanceId == null && s.NextRun <= due && !excludedSchedules.Contains(s.ScheduleID))
            .OrderBy(s => s.NextRun)
            .FirstOrDefault();
        if (schedule == null)
        {
            return false;
        }
        return db.Schedule
            .Where(s => s.ScheduleID == schedule.ScheduleID && s.SchedulerInstanceId == null)
            .ExecuteUpdate(s => s.SetProperty(p => p.SchedulerInstanceId, instanceId)) > 0;
    }

    public SchedulerJob GetNextSchedule(int instanceId) => CreateCompleteScheduleFromDataSet(_dataProvider.GetNextSchedule(instanceId));

    public void ReleaseSchedule(int instanceId) => _scheduleDataProvider.ReleaseSchedule(instanceId);

    /// <summary>
    /// Result sets by position, as GetSchedule and GetNextSchedule return them: the schedule, its
    /// task, its parameters and (GetSchedule only) its notification groups. No schedule row: null.
    /// The job runs its task through RunJob.
    /// </summary>
    public SchedulerJob CreateCompleteScheduleFromDataSet(DataSet ds)
    {
        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
        {
            return null;
        }

        ScheduleInfo schedule = ObjectUtils.CreateListFromDataSet<ScheduleInfo>(ds).First();
        var job = new SchedulerJob { ScheduleInfo = schedule, Runner = RunJob };

        if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
        {
            var tasks = new List<ScheduleTaskInfo>();
            ObjectUtils.FillCollectionFromDataView(tasks, ds.Tables[1].DefaultView);
            job.Task = tasks[0];
        }

        if (ds.Tables.Count > 2)
        {
            schedule.Parameters = ds.Tables[2].Rows.Cast<DataRow>().Select(row => CreateReadableParameter(row, schedule.TaskId)).ToArray();
        }

        if (ds.Tables.Count > 3)
        {
            schedule.NotificationGroupIds = ds.Tables[3].Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row[0])).ToArray();
        }

        return job;
    }

    /// <summary>
    /// The work of a job that SchedulerJob.Run starts: the schedule's task runs as a root task
    /// (SCHEDULER / RUN_SCHEDULE, the schedule's name and parameters) in its own scope, under the
    /// package owner.
    /// </summary>
    private void RunJob(SchedulerJob job, Func<bool> isStopping)
    {
        using IServiceScope scope = _serviceScopeFactory.Value.CreateScope();
        IServiceProvider services = scope.ServiceProvider;
        ScheduleInfo schedule = job.ScheduleInfo;

        int ownerId = services.GetService<IPackageController>()?.GetPackageOwner(schedule.PackageId)?.UserId ?? SecurityContext.AdminId;
        services.GetRequiredService<SecurityContext>().Initialize(ownerId);

        var taskManager = services.GetRequiredService<ITaskManager>();
        taskManager.InitAsyncLocalGuid(true);
        taskManager.AddTaskThread();
        List<BackgroundTaskParameter> parameters = schedule.Parameters?
            .Select(p => new BackgroundTaskParameter(p.ParameterId, p.ParameterValue)).ToList();
        taskManager.StartTask(RunScheduleSource, RunScheduleTaskName, schedule.ScheduleName, schedule.ScheduleId, schedule.ScheduleId,
            schedule.PackageId, schedule.MaxExecutionTime, parameters, schedule.MinimumRecordSeverityForSave, ownerId);
        BackgroundTask task = taskManager.TopTask;
        try
        {
            var schedulerTask = (SchedulerTask)services.CreateInstance(job.Task.TaskType);
            schedulerTask.DoWorkAsync().GetAwaiter().GetResult();
        }
        catch (OperationCanceledException)
        {
            // stopped
        }
        catch (Exception ex)
        {
            taskManager.WriteError(ex, "Error executing scheduled task");
        }
        finally
        {
            taskManager.CompleteTask(task);
        }
    }

    /// <summary>
    /// A parameter as the task and the schedule editor read it: SecretsAtRestConverter stores a secret parameter as
    /// "enc1:" and its encrypted value (ScheduleSecretParameters), which is decrypted here.
    /// </summary>
    private ScheduleTaskParameterInfo CreateReadableParameter(DataRow row, string taskId)
    {
        ScheduleTaskParameterInfo parameter = CreateParameter(row, taskId);
        if (_cryptoController != null && ScheduleSecretParameters.IsStoredEncrypted(parameter.ParameterValue))
        {
            parameter.ParameterValue = CryptoUtils.DecryptOrPlain(
                parameter.ParameterValue.Substring(ScheduleSecretParameters.EncryptedPrefix.Length), _cryptoController.Value);
        }
        return parameter;
    }

    private static ScheduleTaskParameterInfo CreateParameter(DataRow row, string taskId)
    {
        string Text(string column) => row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column].ToString() : null;

        var parameter = new ScheduleTaskParameterInfo
        {
            TaskId = Text("TaskID") ?? taskId,
            ParameterId = Text("ParameterID"),
            ParameterValue = Text("ParameterValue"),
            DefaultValue = Text("DefaultValue"),
        };
        if (Enum.TryParse(Text("DataTypeID"), true, out ScheduleTaskParameterType type))
        {
            parameter.DataType = type;
        }
        return parameter;
    }

    #endregion

    #region Running, stopping and pausing

    /// <summary>
    /// Queues a manual run: a Starting background task of the schedule, which the Scheduler's
    /// RunManualTasks picks up on its next poll. 0, or -1 when there is no such schedule.
    /// </summary>
    public int StartSchedule(int scheduleId)
    {
        ScheduleInfo schedule = GetScheduleInternal(scheduleId);
        if (schedule == null)
        {
            return -1;
        }

        _taskController.Value.AddTask(new BackgroundTask
        {
            Guid = Guid.NewGuid(),
            TaskId = Guid.NewGuid().ToString("N"),
            ScheduleId = scheduleId,
            PackageId = schedule.PackageId,
            UserId = ActorId,
            EffectiveUserId = ActorId,
            Source = RunScheduleSource,
            TaskName = RunScheduleTaskName,
            ItemId = scheduleId,
            ItemName = schedule.ScheduleName,
            StartDate = DateTime.Now,
            MaximumExecutionTime = schedule.MaxExecutionTime,
            MinimumRecordSeverityForSave = schedule.MinimumRecordSeverityForSave,
            Status = BackgroundTaskStatus.Starting,
        });
        return 0;
    }

    /// <summary>The schedule's unfinished tasks go to Stopping, which the Scheduler stops on its next poll.</summary>
    public int StopSchedule(int scheduleId)
    {
        SetStatus(scheduleId, BackgroundTaskStatus.Stopping);
        return 0;
    }

    public void SetTaskToPausing(int scheduleId) => SetStatus(scheduleId, BackgroundTaskStatus.Pausing);

    public void PauseAllActiveScheduledTasks()
    {
        foreach (int scheduleId in GetActivePauseableScheduledTasks().Select(t => t.ScheduleId).Distinct().ToList())
        {
            SetTaskToPausing(scheduleId);
        }
    }

    /// <summary>The running tasks that a schedule started.</summary>
    public IEnumerable<BackgroundTask> GetActivePauseableScheduledTasks() =>
        _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Running).Where(t => t.ScheduleId > 0).ToList();

    private void SetStatus(int scheduleId, BackgroundTaskStatus status)
    {
        foreach (BackgroundTask task in _taskController.Value.GetScheduleTasks(scheduleId).Where(t => !t.Completed))
        {
            task.Status = status;
            _taskController.Value.UpdateTask(task, true);
        }
    }

    public async Task<ScheduleStatus> GetScheduleStatus(int scheduleId) =>
        await Task.Run(() => StatusOf(_taskController.Value.GetScheduleTasks(scheduleId)));

    public Dictionary<int, ScheduleStatus> GetSchedulesStatuses(int[] scheduleIds) =>
        (scheduleIds ?? []).Distinct().ToDictionary(id => id, id => StatusOf(_taskController.Value.GetScheduleTasks(id)));

    /// <summary>Idle without an unfinished task; Stopping while one is stopping; else Running.</summary>
    internal static ScheduleStatus StatusOf(IEnumerable<BackgroundTask> tasks)
    {
        List<BackgroundTask> active = tasks.Where(t => !t.Completed).ToList();
        if (active.Count == 0)
        {
            return ScheduleStatus.Idle;
        }
        return active.Any(t => t.Status == BackgroundTaskStatus.Stopping) ? ScheduleStatus.Stopping : ScheduleStatus.Running;
    }

    public Task<ScheduledTasksCountResult> GetScheduledTasksCount(int userId, int packageId) =>
        Task.FromResult(new ScheduledTasksCountResult());

    #endregion

    #region Adding, updating and deleting

    public int EnableOrDisableSchedule(int scheduleId, bool enable)
    {
        ScheduleInfo schedule = GetSchedule(scheduleId);
        if (schedule == null)
        {
            return -1;
        }
        schedule.Enabled = enable;
        return UpdateSchedule(schedule);
    }

    /// <summary>
    /// Sets NextRun from StartTime: OneTime runs at StartTime; Interval every Interval seconds;
    /// Daily at StartTime's time of day; Weekly on the next of WeekDays; Monthly on MonthDay (or
    /// the month's last day). The next run is the first such time after now; a run inside
    /// FromTime..ToTime only, where that window is set.
    /// </summary>
    public void CalculateNextStartTime(ScheduleInfo schedule)
    {
        DateTime now = DateTime.Now;
        DateTime start = schedule.StartTime == DateTime.MinValue ? now : schedule.StartTime;
        DateTime next;
        switch (schedule.ScheduleType)
        {
            case ScheduleType.OneTime:
                schedule.NextRun = start;
                return;
            case ScheduleType.Interval:
                int interval = Math.Max(schedule.Interval, 1);
                next = start;
                if (next <= now)
                {
                    long steps = (long)Math.Floor((now - start).TotalSeconds / interval) + 1;
                    next = start.AddSeconds(steps * interval);
                }
                if (schedule.FromTime.TimeOfDay != schedule.ToTime.TimeOfDay)
                {
                    TimeSpan from = schedule.FromTime.TimeOfDay, to = schedule.ToTime.TimeOfDay;
                    if (next.TimeOfDay < from)
                    {
                        next = next.Date + from;
                    }
                    else if (next.TimeOfDay > to)
                    {
                        next = next.Date.AddDays(1) + from;
                    }
                }
                break;
            case ScheduleType.Daily:
                next = now.Date + start.TimeOfDay;
                if (next <= now)
                {
                    next = next.AddDays(1);
                }
                break;
            case ScheduleType.Weekly:
                next = now.Date + start.TimeOfDay;
                for (int i = 0; i < 8; i++, next = next.AddDays(1))
                {
                    if (next > now && (schedule.WeekDays == ScheduleWeekDays.None || schedule.WeekDays.HasFlag(WeekDayOf(next.DayOfWeek))))
                    {
                        break;
                    }
                }
                break;
            case ScheduleType.Monthly:
                int monthDay = schedule.MonthDay > 0 ? schedule.MonthDay : schedule.WeekMonthDay;
                next = MonthlyRun(now.Year, now.Month, monthDay, start.TimeOfDay);
                if (next <= now)
                {
                    DateTime nextMonth = now.AddMonths(1);
                    next = MonthlyRun(nextMonth.Year, nextMonth.Month, monthDay, start.TimeOfDay);
                }
                break;
            default:
                next = start;
                break;
        }
        schedule.NextRun = next;
    }

    private static DateTime MonthlyRun(int year, int month, int day, TimeSpan time) =>
        new DateTime(year, month, Math.Min(Math.Max(day, 1), DateTime.DaysInMonth(year, month))) + time;

    private static ScheduleWeekDays WeekDayOf(DayOfWeek day) => day switch
    {
        DayOfWeek.Monday => ScheduleWeekDays.Monday,
        DayOfWeek.Tuesday => ScheduleWeekDays.Tuesday,
        DayOfWeek.Wednesday => ScheduleWeekDays.Wednesday,
        DayOfWeek.Thursday => ScheduleWeekDays.Thursday,
        DayOfWeek.Friday => ScheduleWeekDays.Friday,
        DayOfWeek.Saturday => ScheduleWeekDays.Saturday,
        _ => ScheduleWeekDays.Sunday,
    };

    public int AddScheduleInternal(ScheduleInfo schedule)
    {
        CalculateNextStartTime(schedule);
        return _dataProvider.AddSchedule(ActorId, schedule.TaskId, schedule.PackageId, schedule.ScheduleName, schedule.ScheduleTypeId,
            schedule.Interval, schedule.FromTime, schedule.ToTime, schedule.StartTime, schedule.NextRun, schedule.Enabled,
            schedule.PriorityId, schedule.HistoriesNumber, schedule.MaxExecutionTime, MonthDayOf(schedule),
            BuildParametersXml(schedule.Parameters), schedule.MinimumRecordSeverityForSave, (int)schedule.WeekDays);
    }

    public int AddSchedule(ScheduleInfo schedule) => AddScheduleInternal(schedule);

    public int UpdateSchedule(ScheduleInfo schedule, bool calculateNextStartTime = true)
    {
        if (calculateNextStartTime)
        {
            CalculateNextStartTime(schedule);
        }
        _dataProvider.UpdateSchedule(ActorId, schedule.ScheduleId, schedule.TaskId, schedule.ScheduleName, schedule.ScheduleTypeId,
            schedule.Interval, schedule.FromTime, schedule.ToTime, schedule.StartTime, schedule.LastRun, schedule.NextRun,
            schedule.Enabled, schedule.PriorityId, schedule.HistoriesNumber, schedule.MaxExecutionTime, MonthDayOf(schedule),
            BuildParametersXml(schedule.Parameters), schedule.MinimumRecordSeverityForSave, (int)schedule.WeekDays);
        return 0;
    }

    /// <summary>
    /// The procedures store one day (@MonthDay): a schedule read back holds it in MonthDay, a new
    /// one (SchedulerTaskHelper's form) may set only WeekMonthDay.
    /// </summary>
    private static int MonthDayOf(ScheduleInfo schedule) => schedule.MonthDay > 0 ? schedule.MonthDay : schedule.WeekMonthDay;

    /// <summary>The form the schedule procedures read: /parameters/parameter with @id and @value.</summary>
    private static string BuildParametersXml(IEnumerable<ScheduleTaskParameterInfo> parameters) =>
        new XElement("parameters", (parameters ?? []).Select(p =>
            new XElement("parameter", new XAttribute("id", p.ParameterId ?? ""), new XAttribute("value", p.ParameterValue ?? "")))).ToString();

    public void DeleteSchedules(string taskId) => _dataProvider.DeleteSchedules(ActorId, taskId);

    public int DeleteSchedule(int scheduleId)
    {
        _dataProvider.DeleteSchedule(ActorId, scheduleId);
        return 0;
    }

    public int CreateOneTimeTask(int packageId, string taskId, string scheduleName, ScheduleTaskParameterInfo[] taskParams,
        int maxExecutionTime = 0, int startTimeDelayInSeconds = 60) =>
        CreateOneTimeTaskAtTime(packageId, taskId, scheduleName, taskParams, DateTime.Now.AddSeconds(startTimeDelayInSeconds), maxExecutionTime);

    /// <summary>
    /// As the older SchedulerTaskHelper.CreateOneTimeTask builds it: every parameter gets the task id,
    /// a maxExecutionTime of 0 becomes 28800 seconds (eight hours), priority Normal.
    /// </summary>
    public int CreateOneTimeTaskAtTime(int packageId, string taskId, string scheduleName, ScheduleTaskParameterInfo[] taskParams,
        DateTime startTime, int maxExecutionTime = 0)
    {
        foreach (ScheduleTaskParameterInfo param in taskParams ?? [])
        {
            param.TaskId = taskId;
        }

        return AddScheduleInternal(new ScheduleInfo
        {
            PackageId = packageId,
            TaskId = taskId,
            ScheduleName = scheduleName,
            ScheduleTypeId = "OneTime",
            FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
            ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
            Interval = 3600,
            StartTime = startTime,
            MaxExecutionTime = maxExecutionTime == 0 ? 28800 : maxExecutionTime,
            PriorityId = "Normal",
            Enabled = true,
            WeekMonthDay = 1,
            HistoriesNumber = 0,
            Parameters = taskParams,
        });
    }

    /// <summary>Every schedule of the package (and its sub-packages) is disabled; the count disabled.</summary>
    public int DisableScheduledTasksForPackages(List<int> packageIds, string reason)
    {
        int count = 0;
        foreach (int packageId in packageIds ?? [])
        {
            foreach (ScheduleInfo schedule in GetAllSchedulers(packageId).Where(s => s.Enabled))
            {
                schedule.Enabled = false;
                UpdateSchedule(schedule, false);
                count++;
            }
        }
        return count;
    }

    #endregion

    #region Lookups by task

    public ScheduleInfo GetSchedulerByTask(string taskId) => GetSchedulersByTask(taskId).FirstOrDefault();

    public List<ScheduleInfo> GetSchedulersByTask(string taskId) => QuerySchedules(s => s.TaskID == taskId);

    public List<ScheduleInfo> GetSchedulersByTask(string taskId, string parameterId, string parameterValue) =>
        GetSchedulersByTask(taskId)
            .Where(s => GetScheduleParameters(taskId, s.ScheduleId).Any(p => p.ParameterId == parameterId && p.ParameterValue == parameterValue))
            .ToList();

    public List<ScheduleInfo> GetSchedulesByTask(int packageId, string taskId) =>
        QuerySchedules(s => s.TaskID == taskId && s.PackageID == packageId);

    public List<ScheduleInfo> GetAllSchedulers(int packageId) =>
        ObjectUtils.CreateListFromDataSet<ScheduleInfo>(GetSchedules(packageId));

    private List<ScheduleInfo> QuerySchedules(global::System.Linq.Expressions.Expression<Func<ScheduleEntity, bool>> filter)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.Schedule.AsNoTracking().Where(filter).OrderBy(s => s.ScheduleID).ToList().Select(ToScheduleInfo).ToList();
    }

    private static ScheduleInfo ToScheduleInfo(ScheduleEntity s) => new ScheduleInfo
    {
        ScheduleId = s.ScheduleID,
        TaskId = s.TaskID,
        PackageId = s.PackageID ?? 0,
        ScheduleName = s.ScheduleName,
        ScheduleTypeId = s.ScheduleTypeID,
        Interval = s.Interval ?? 0,
        FromTime = s.FromTime ?? default,
        ToTime = s.ToTime ?? default,
        StartTime = s.StartTime ?? default,
        LastRun = s.LastRun ?? default,
        NextRun = s.NextRun ?? default,
        Enabled = s.Enabled,
        PriorityId = s.PriorityID,
        HistoriesNumber = s.HistoriesNumber ?? 0,
        MaxExecutionTime = s.MaxExecutionTime ?? 0,
        MonthDay = s.MonthDay ?? 0,
        WeekDays = (ScheduleWeekDays)(s.WeekDays ?? 0),
        MinimumRecordSeverityForSave = s.MinimumRecordSeverityForSave,
    };

    #endregion

    #region Notification groups and export

    public async Task<int[]> GetScheduleNotificationGroups(int scheduleId)
    {
        using var db = _dbContextFactory.Value.Create();
        return (await db.Database
            .SqlQuery<int>($"SELECT NotificationGroupId AS Value FROM dbo.NotificationGroupSchedules WHERE ScheduleId = {scheduleId}")
            .ToListAsync()).ToArray();
    }

    /// <summary>Replaces the schedule's links, as UpdateSchedule's procedure does.</summary>
    public async Task SetScheduleNotificationGroups(int scheduleId, int[] notificationGroupIds)
    {
        using var db = _dbContextFactory.Value.Create();
        await db.Database.ExecuteSqlAsync($"DELETE FROM dbo.NotificationGroupSchedules WHERE ScheduleId = {scheduleId}");
        foreach (int groupId in (notificationGroupIds ?? []).Distinct())
        {
            await db.Database.ExecuteSqlAsync(
                $"INSERT INTO dbo.NotificationGroupSchedules (NotificationGroupId, ScheduleId) VALUES ({groupId}, {scheduleId})");
        }
    }

    /// <summary>The group's schedules whose name holds filterValue, sorted by orderBy (a column name, " DESC" to reverse).</summary>
    public async Task<PagedData<ScheduleInfo>> GetNotificationGroupScheduledTasks(int notificationGroupId, string filterValue, string orderBy,
        int pageSize, int pageIndex)
    {
        int[] scheduleIds;
        using (var db = _dbContextFactory.Value.Create())
        {
            scheduleIds = (await db.Database
                .SqlQuery<int>($"SELECT ScheduleId AS Value FROM dbo.NotificationGroupSchedules WHERE NotificationGroupId = {notificationGroupId}")
                .ToListAsync()).ToArray();
        }

        IEnumerable<ScheduleInfo> schedules = QuerySchedules(s => scheduleIds.Contains(s.ScheduleID));
        if (!string.IsNullOrEmpty(filterValue))
        {
            schedules = schedules.Where(s => s.ScheduleName?.Contains(filterValue, StringComparison.OrdinalIgnoreCase) == true);
        }
        string[] order = (orderBy ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var property = order.Length > 0 ? typeof(ScheduleInfo).GetProperty(order[0], global::System.Reflection.BindingFlags.Public |
            global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.IgnoreCase) : null;
        if (property != null)
        {
            bool descending = order.Length > 1 && order[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
            schedules = descending ? schedules.OrderByDescending(property.GetValue) : schedules.OrderBy(property.GetValue);
        }
        List<ScheduleInfo> list = schedules.ToList();
        return new PagedData<ScheduleInfo>
        {
            Total = list.Count,
            Data = (pageSize > 0 ? list.Skip(pageSize * Math.Max(pageIndex, 0)).Take(pageSize) : list).ToArray(),
        };
    }

    /// <summary>The filtered schedules as CSV (UTF-8), with the visible columns only when they are given.</summary>
    public byte[] ExportScheduledTasks(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn,
        int enabledFilter, int lastResultFilter, string[] visibleColumns = null)
    {
        DataSet ds = GetSchedulesPaged(packageId, recursive, filterColumn, filterValue, sortColumn, 0, int.MaxValue, enabledFilter, lastResultFilter);
        DataTable table = ds?.Tables.Count > 1 ? ds.Tables[1] : ds?.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        List<DataColumn> columns = table.Columns.Cast<DataColumn>()
            .Where(c => visibleColumns == null || visibleColumns.Length == 0 || visibleColumns.Contains(c.ColumnName, StringComparer.OrdinalIgnoreCase))
            .ToList();
        static string Cell(object value) => "\"" + (value == null || value is DBNull ? "" : value.ToString()).Replace("\"", "\"\"") + "\"";
        var csv = new StringBuilder();
        csv.AppendLine(string.Join(",", columns.Select(c => Cell(c.ColumnName))));
        foreach (DataRow row in table.Rows)
        {
            csv.AppendLine(string.Join(",", columns.Select(c => Cell(row[c]))));
        }
        return Encoding.UTF8.GetBytes(csv.ToString());
    }

    #endregion
}
