/*
 * Requested change: CreateUser 0, UpdateUser 1, DisableUser 2.
 */
namespace TalleRex.EnterpriseServer.Base.PendingActiveUserRequests
{
    public enum ActiveUserRequestType
    {
        CreateUser,
        UpdateUser,
        DisableUser
    }
}
