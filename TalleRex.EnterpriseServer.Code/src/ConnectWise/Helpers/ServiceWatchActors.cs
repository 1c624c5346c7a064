using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;

/// <summary>
/// Helpers for distinguishing an actual person from a
/// ConnectWise origin-of-change source (&quot;Manage&quot;, &quot;ManageApplication&quot;) when
/// attributing a ticket status change for Service Watch.
/// </summary>
public static class ServiceWatchActors
{
    /// <summary>
    /// True for the known non-person ConnectWise origin-of-change sources (Manage UI,
    /// ManageApplication job, callback, system…).
    /// </summary>
    public static bool IsSystemActor(string? memberIdentifier) => ConnectWiseSystemMembers.IsSystemMember(memberIdentifier);
}
