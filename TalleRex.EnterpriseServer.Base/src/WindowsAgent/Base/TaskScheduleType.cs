/*
 * Schedule periods for a task; Daily, at 0, is the default.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{

    public enum TaskScheduleType
    {
        Daily = 0,
        
        Weekly = 1,

        Monthly = 2
    }
}
