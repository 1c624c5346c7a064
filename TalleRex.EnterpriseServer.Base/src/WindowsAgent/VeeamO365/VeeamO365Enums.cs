/*
 * Job session, session object and object type codes, each numbered from 1, so 0 matches no named
 * member of any of them.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365
{
    public enum VeeamO365JobSessionObjectStatus
    {
        Success = 1,
        Warning = 2,
        Failed = 3
    }

    public enum VeeamO365JobSessionStatus
    {
        Stopped = 1,
        Running = 2,
        Success = 3,
        Failed = 4,
        Warning = 5,
        NotConfigured = 6,
        Disconnected = 7,
        Queued = 8
    }

    public enum VeeamO365ObjectType
    {
        Group = 1,
        User = 2,
        Site = 3,
        Team = 4
    }
}
