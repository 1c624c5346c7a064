using TalleRex.EnterpriseServer.Base.Tasks;

namespace TalleRex.EnterpriseServer.Code.Tasks
{
    /// <summary>
    /// WindowsAgentController starts its device tasks as StartTask(source, taskName, taskSource: deviceId): the
    /// task source is the item name ITaskManager.StartTask(source, taskName, itemName) takes.
    /// </summary>
    public static class TaskManagerTaskSourceExtensions
    {
        public static RunningBackgroundTask StartTask(this ITaskManager taskManager, string source, string taskName, object taskSource)
            => taskManager.StartTask(source, taskName, (object)taskSource?.ToString());
    }
}
