/*
 * Four request sources; the first three match AutomationRequestSource by number, and the portal is
 * 3.
 */
namespace TalleRex.EnterpriseServer.Base.PendingActiveUserRequests
{
    public enum ActiveUserRequestSource
    {
        PowerAutomate,
        Zapier,
        Telrivan,
        ActiveUserRequestsPortal,
    }
}
