using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Scheduling;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The form in which the portal's UpdateDashboardScheduleTime control reads its task's schedules: the system
    /// schedules it stores under package 1 (its own PackageId).
    /// </summary>
    public partial class esScheduler : ServiceProxy
    {
        public ScheduleInfo[] GetSchedulesByTask(string taskId)
        {
            return GetSchedulesByTask(1, taskId);
        }
    }
}
