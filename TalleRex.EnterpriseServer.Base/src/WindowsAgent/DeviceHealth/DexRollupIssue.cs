/*
 * Byte-backed codes for rollup problems; None, at 0, is the default value.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth
{
    public enum DexRollupIssue : byte
    {
        None = 0,

        NoConnectionString = 1,

        HubNotConfigured = 2,

        RollupFailed = 3,

        InsufficientCoverage = 4,

        NoIoTIdentity = 5,

        DeviceOrphaned = 6,
    }
}
