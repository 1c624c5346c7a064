namespace TalleRex.EnterpriseServer.Base.Tasks
{
    // Results of 015's ITaskController log views (GetTaskWithLogRecordsNext/OldBySeverityList, GetTaskLogSummary),
    // passed on by 023/021.

    public class BackgroundTaskTinyView
    {
    }

    public class TaskLogSummary
    {
    }
}
