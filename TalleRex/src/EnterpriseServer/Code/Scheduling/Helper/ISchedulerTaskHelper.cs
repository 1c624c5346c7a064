/*
 * Declares the creation of a one-time scheduled task for a package; maxExecutionTime defaults to
 * zero when omitted.
 */
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer.Code.Scheduling.Helper
{
    public interface ISchedulerTaskHelper
    {
      
        int CreateOneTimeTask(int packageId, string taskId, string scheduleName, ScheduleTaskParameterInfo[] taskParams, int maxExecutionTime = 0);
    }
}
