/*
 * Service states numbered 1 to 8 in declaration order; no member has the value zero.
 */
namespace TalleRex.Providers.Base.Common
{
    public enum SystemServiceStatus
    {
        ContinuePending = 1,
        Paused,
        PausePending,
        Running,
        StartPending,
        Stopped,
        StopPending,
        Restart
    }
}
