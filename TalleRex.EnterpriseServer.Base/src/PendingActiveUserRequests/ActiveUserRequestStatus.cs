/*
 * Request state: Pending 0 (the default), Approved 1, Rejected 2, unlike the automation enum,
 * where Approved is 0.
 */
namespace TalleRex.EnterpriseServer.Base.PendingActiveUserRequests
{
    public enum ActiveUserRequestStatus
    {
        Pending,
        Approved,
        Rejected,
    }
}
