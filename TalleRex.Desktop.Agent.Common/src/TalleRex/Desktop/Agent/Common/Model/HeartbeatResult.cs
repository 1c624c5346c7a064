namespace TalleRex.Desktop.Agent.Common.Model
{
    /// <summary>
    /// Successful is pinned to zero so a default value reads as success; WrongToken is kept apart from
    /// Failed so callers can tell a token problem from other failures.
    /// </summary>
    public enum HeartbeatResult
    {
        Successful = 0,
        Failed,
        WrongToken,
        UnauthorizedAccess
    }
}
