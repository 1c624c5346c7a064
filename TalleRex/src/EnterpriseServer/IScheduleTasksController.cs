/*
 * Declares a callback type that receives the SchedulerJob that finished.
 */
using TalleRex.Server.Data;


namespace TalleRex.EnterpriseServer
{
    public delegate void ScheduleFinished(SchedulerJob schedule);
}
