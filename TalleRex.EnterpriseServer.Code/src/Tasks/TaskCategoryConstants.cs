namespace TalleRex.EnterpriseServer.Code.Tasks;

/// <summary>Task sources (the first argument of ITaskManager.StartTask) as the code names them.</summary>
public static class TaskCategoryConstants
{
    public const string WINDOWS_AGENT = "WINDOWS_AGENT";
}

/// <summary>Task names (the second argument of ITaskManager.StartTask) as the code names them.</summary>
public static class TaskNameConstants
{
    public const string DEVICE_PROBLEM_REPORT = "DEVICE_PROBLEM_REPORT";
}
