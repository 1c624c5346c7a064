/*
 * Result of a schedule command: 0 is success, and each negative value names a failure.
 */
namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    public enum ScheduleActionResult
    {
        Success = 0,
        ScheduleNotFound = -1,
        AlreadyRunning = -2,
        NothingToStop = -3,
    }
}
