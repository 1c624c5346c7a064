/*
 * Update ring confirmation: NotConfirmed 0 (the default), Confirmed 1, Error 2.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public enum CloudUpdateRingConfirmationResult
    {
        NotConfirmed = 0,
        Confirmed = 1,
        Error = 2
    }
}
