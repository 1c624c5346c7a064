namespace TalleRex.Desktop.Agent.Common.Model
{
    /// <summary>
    /// Success is pinned to zero so a default value reads as success; TokenError is kept apart from
    /// Error so callers can tell a token problem from other failures.
    /// </summary>
    public enum HeartbeatResult
    {
        Success = 0,
        Error,
        TokenError
    }
}
