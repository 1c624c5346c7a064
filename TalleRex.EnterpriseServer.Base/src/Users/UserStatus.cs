namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// Numbered from 1 to 6, and the first three match PackageStatus.
    /// </summary>
    public enum UserStatus
    {
        Active = 1,
        Suspended = 2,
        Cancelled = 3,
        Pending = 4,
        PendingDeletion = 5,
        DeleteError = 6,
        // UserStatusChangeTask's fallback for a missing/unreadable status, which it rejects.
        All = 7
    }
}
