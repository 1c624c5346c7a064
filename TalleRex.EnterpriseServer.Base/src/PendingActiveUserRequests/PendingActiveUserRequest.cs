namespace TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;

/// <summary>
/// A row of the pending active-user requests list: the request's read model, ActiveUserRequestDetails.
/// </summary>
public class PendingActiveUserRequest : ActiveUserRequestDetails
{
}
