namespace TalleRex.Portal
{
    /// <summary>
    /// The running-tasks grid's data: the tasks the enterprise server reports as running for the current user
    /// (no name filter: the grid filters, sorts and pages the rows itself).
    /// </summary>
    public class TasksHelper
    {
        public BackgroundTask[] GetRunningTasks()
        {
            return ES.Services.Tasks.GetRunningTasks(null);
        }
    }
}
