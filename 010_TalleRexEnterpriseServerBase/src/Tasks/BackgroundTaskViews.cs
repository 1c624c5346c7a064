namespace TalleRex.EnterpriseServer.Base.Tasks
{
    // Results of 015's ITaskController log views (GetTaskWithLogRecordsNext/OldBySeverityList, GetTaskLogSummary),
    // passed on by 023/021; no line of the tree reads a member of them yet.

    public class BackgroundTaskTinyView
    {
    }

    public class TaskLogSummary
    {
    }
}
