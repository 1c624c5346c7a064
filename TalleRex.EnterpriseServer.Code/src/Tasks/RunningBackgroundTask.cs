using TalleRex.EnterpriseServer.Base.Tasks;

namespace TalleRex.EnterpriseServer.Code.Tasks;

public sealed class RunningBackgroundTask : IDisposable
{
    private BackgroundTask _task;
    private ITaskManager _taskManager;

    public RunningBackgroundTask(BackgroundTask task, ITaskManager taskManager)
    {
        _task = task;
        _taskManager = taskManager;
    }

    public Guid Guid => _task.Guid;

    public BackgroundTask Task => _task;

    /// <summary>
    /// Fields are cleared before completing, so a second Dispose finds nulls and never completes
    /// the task twice.
    /// </summary>
    public void Dispose()
    {
        ITaskManager taskManager = _taskManager;
        BackgroundTask task = _task;
        _taskManager = null;
        _task = null;
        if (taskManager != null && task != null) taskManager.CompleteTask(task);
    }

    /// <summary>
    /// One line of this task's log under a category and a title (PtoService); nothing is written once the task
    /// is disposed.
    /// </summary>
    public void WriteToLogFile(string category, string title, string text)
    {
        if (_taskManager != null && _task != null) _taskManager.Write(_task.Guid, $"[{category}] {title}: {text}");
    }
}
