/*
 * Delegate that takes a SchedulerJob and returns nothing.
 */
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public delegate void ScheduleFinished(SchedulerJob schedule);
}
