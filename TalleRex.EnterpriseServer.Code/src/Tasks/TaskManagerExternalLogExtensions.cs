using System.Linq;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Tasks
{
    /// <summary>
    /// ITaskManager.Write(ExternalLog, ...) in the form MicrosoftOnlineServicesController's backup collection calls it:
    /// only the provider log's records of the given levels are written.
    /// </summary>
    public static class TaskManagerExternalLogExtensions
    {
        public static void Write(this ITaskManager taskManager, ExternalLog log, ExternalLogLevel[] levels, string prefix = null)
        {
            if (log?.Records == null) return;
            var filtered = new ExternalLog();
            filtered.Records.AddRange(log.Records.Where(record => levels == null || levels.Contains(record.Level)));
            taskManager.Write(filtered, null, false, prefix);
        }
    }
}
