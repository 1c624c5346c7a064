namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// Stored as a byte and numbered from 1, so 0 means no origin was recorded.
    /// </summary>
    public enum ServiceItemSuspendOrigin : byte
    {
        Manual = 1,
        CustomerSuspend = 2,
        // Suspended by the platform itself (a scheduled task, an expiry): SuspendZone's default origin.
        System = 3
    }
}
