namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// UserId may be null, in which case only the name identifies the actor.
    /// </summary>
    internal readonly record struct HistoryActor(int? UserId, string Name);

    /// <summary>
    /// The display name and user principal name of one account.
    /// </summary>
    internal sealed record AccountNames(int AccountId, string DisplayName, string UserPrincipalName, int AccountType);
}
