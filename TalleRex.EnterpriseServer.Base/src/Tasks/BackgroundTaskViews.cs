namespace TalleRex.EnterpriseServer.Base.Tasks
{
    // Results of TalleRex.EnterpriseServer.Code's ITaskController log views (GetTaskWithLogRecordsNext/OldBySeverityList, GetTaskLogSummary),
    // passed on by TalleRex.EnterpriseServer/TalleRex.EnterpriseServer.Client.

    public class BackgroundTaskTinyView
    {
    }

    public class TaskLogSummary
    {
    }
}
