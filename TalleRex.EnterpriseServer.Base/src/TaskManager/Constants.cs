namespace TalleRex.EnterpriseServer.Base.TaskManager
{
    /// <summary>
    /// Names of the task-log categories a running task writes under (PtoService:
    /// RunningBackgroundTask.WriteToLogFile(Constants.Categories.TECH_INFO, title, text)).
    /// </summary>
    public static class Constants
    {
        public static class Categories
        {
            public const string TECH_INFO = "TECH_INFO";
        }
    }
}
