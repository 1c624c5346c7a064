namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    /// <summary>
    /// None means no refusal; every other value names the reason an action was refused.
    /// </summary>
    public enum GuardedActionRefusal
    {
        None,
        Disabled,
        ReadOnlyTenant,
        MissingTarget,
        ApprovalRequired,
        ApprovalInvalid
    }
}
