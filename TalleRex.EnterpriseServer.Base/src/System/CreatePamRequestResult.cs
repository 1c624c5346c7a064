/*
 * Outcome of creating a PAM request: created (0) or created and approved (1).
 */
namespace TalleRex.EnterpriseServer.Base.System
{
    public enum CreatePamRequestResult
    {
        RequestCreated = 0,
        RequestCreatedAndApproved
    }
}
