/*
 * Update transition state: None 0 (the default), Pending 1, Completed 2, Error 3.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public enum CloudUpdateTransitionStatus
    {
        None = 0,
        Pending = 1,
        Completed = 2,
        Error = 3
    }
}
