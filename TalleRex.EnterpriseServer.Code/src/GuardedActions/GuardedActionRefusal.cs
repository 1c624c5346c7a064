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
        ApprovalInvalid,
        // As TalleRex.EnterpriseServer's guarded-action filter and MCP pipeline refuse: no caller identity to check the
        // action against, and a tool that is not there or switched off.
        UnresolvableIdentity,
        ToolMissingOrDisabled
    }
}
