/*
 * Documentation access request state; NotFound is the default 0.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Access
{
    public enum DocAccessRequestState
    {
        NotFound = 0,
        Pending = 1,
        Expired = 2,
        Reviewed = 3
    }
}
